using System.Collections.Generic;
using Mam.Entity;
using Mam.EntityTransfer;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 一个素材的编目批注标记集合，在标记容器 (数据面板的标签) 与标记列表之间转换。
	/// </summary>
	public class CataAuditDataPackage
	{
		private IEnumerable<MamAuditCataMarker> _markers = new List<MamAuditCataMarker>();

		/// <summary>
		/// Never null: an audit result without markers gives an empty list.
		/// </summary>
		public IEnumerable<MamAuditCataMarker> Markers
		{
			get { return _markers; }
			set { _markers = value ?? new List<MamAuditCataMarker>(); }
		}

		/// <summary>
		/// 把该节点的标记显示到标签上: 只标记，不清除 (调用者先 ClearAllMarkLabel)。
		/// </summary>
		public void FillDataTo(int nodeId, IMarkLabelContainer container)
		{
			foreach (IMarkLabel label in container.MarkLabels)
			{
				foreach (MamAuditCataMarker marker in _markers)
				{
					if (marker.NodeId == nodeId && marker.FieldName == label.FieldName)
					{
						label.Marked = true;
						label.Msg = marker.Msg;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 用标签的标记替换该节点的标记。A new list is built each time, so a list handed out
		/// earlier (e.g. parked for another material) is never changed.
		/// </summary>
		public void ReplaceDataWith(int nodeId, IMarkLabelContainer container)
		{
			List<MamAuditCataMarker> list = new List<MamAuditCataMarker>();
			foreach (MamAuditCataMarker marker in _markers)
			{
				if (marker.NodeId != nodeId)
					list.Add(marker);
			}
			foreach (IMarkLabel label in container.MarkLabels)
			{
				if (label.Marked)
					list.Add(new MamAuditCataMarker { NodeId = nodeId, FieldName = label.FieldName, Msg = label.Msg });
			}
			_markers = list;
		}
	}
}
