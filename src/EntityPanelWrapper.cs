/*
 * Builds a Windows entity data panel on the given control for one catalogue node, draws the entity
 * layout, loads the node's data into it, and re-raises the panel's DataModified as
 * DataModifiedEvent with the panel's sender.
 */
using System;
using System.Windows.Forms;

using Mam.Entity;
using Mam.EntityTransfer;
using Mam.EntityTransfer.Layout.Windows;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 包装一个EntityDataPanel
	/// </summary>
	internal class EntityPanelWrapper
	{
		private int _nodeId;
		private object _nodeData;

		private IEntityDataPanel _dataPanel;

		public event EventHandler<EventArgs> DataModifiedEvent;

		public int NodeId
		{
			get { return _nodeId; }
		}

		public object NodeData
		{
			get { return _nodeData; }
		}

		public IEntityDataPanel DataPanel
		{
			get { return _dataPanel; }
		}

		public IMarkLabelContainer LabelContainer
		{
			get
			{
				// Null when the panel does not implement IMarkLabelContainer, since the cast uses
				// as.
				return _dataPanel as IMarkLabelContainer;
			}
		}

		public EntityPanelWrapper(Control ctrl, int nodeId,
			IEntityDesc entityDesc, IEntityLayout entityLayout, object data)
		{
			_nodeId = nodeId;
			_nodeData = data;

			_dataPanel = new WinEntityDataPanel(ctrl);
			_dataPanel.Draw(entityDesc, entityLayout);
			_dataPanel.SetData(data);

			_dataPanel.DataModified += new EventHandler(_dataPanel_DataModified);
		}

		private void _dataPanel_DataModified(object sender, EventArgs e)
		{
			DataModifiedEvent(sender, e);
		}
	}
}
