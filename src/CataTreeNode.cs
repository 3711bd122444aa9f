/*
 * Wraps a catalogue node together with an untyped data object, and keeps editable copies of its
 * name, in point and out point. Edits change only the copies until SaveToServer writes them into
 * the node and sends it to the catalogue service. IsModified compares the copies with the node to
 * tell whether a save is pending.
 */
using Mam.Entity;

namespace MamClient2.CatalogueAuditPart
{
	public class CataTreeNode
	{
		private MamCatalogNode _cataNode;
		private object _data;

		private string _name;
		private double _inPoint;
		private double _outPoint;

		/// <summary>
		/// The copies are taken from the node here, so a new wrapper starts with IsModified false.
		/// </summary>
		public CataTreeNode(MamCatalogNode cataNode, object data)
		{
			_cataNode = cataNode;
			_data = data;

			_name = _cataNode.Name;
			_inPoint = _cataNode.InPoint;
			_outPoint = _cataNode.OutPoint;
		}

		public MamCatalogNode CataNode { get { return _cataNode; } }
		public object Data { get { return _data; } }

		/// <summary>
		/// Id and ParentId read straight from the node, not from the editable copies.
		/// </summary>
		public int Id { get { return _cataNode.Id; } }
		public int ParentId { get { return _cataNode.ParentId; } }

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public double InPoint
		{
			get { return _inPoint; }
			set { _inPoint = value; }
		}

		public double OutPoint
		{
			get { return _outPoint; }
			set { _outPoint = value; }
		}

		public bool IsModified
		{
			get
			{
				return
				_name != _cataNode.Name ||
				_inPoint != _cataNode.InPoint ||
				_outPoint != _cataNode.OutPoint;
			}
		}

		public void SaveToServer(ICatalogStateService cataSvc)
		{
			// The node is updated before UpdateNode runs. If that call throws, the node gets its
			// old values back, so IsModified still reads true and a later save sends the edit.
			string name = _cataNode.Name;
			double inPoint = _cataNode.InPoint, outPoint = _cataNode.OutPoint;
			_cataNode.Name = _name;
			_cataNode.InPoint = _inPoint;
			_cataNode.OutPoint = _outPoint;

			try
			{
				cataSvc.UpdateNode(_cataNode);
			}
			catch
			{
				_cataNode.Name = name;
				_cataNode.InPoint = inPoint;
				_cataNode.OutPoint = outPoint;
				throw;
			}
		}
	}
}
