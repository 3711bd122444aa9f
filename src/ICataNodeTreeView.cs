using System.Collections.Generic;
using Mam.Entity;

namespace MamClient2.CatalogueAuditPart
{
    /// <summary>显示编目节点列表。
    /// </summary>
    public interface ICataNodeTreeView
    {
        /// <summary>显示编目节点列表
        /// </summary>
        /// <param name="nodeList">编目节点列表</param>
        void Display(IEnumerable<CataTreeNode> nodeList);

        /// <summary>设置/获取只读状态。
        /// </summary>
        bool Readonly { get; set; }

        /// <summary>添加邻接的同级编目节点。
        /// </summary>
        void Add(CataTreeNode node);

        /// <summary>获取当前选择的节点。
        /// </summary>
        CataTreeNode SelectedCataNode { get; }

        /// <summary>删除指定的编目节点。
        /// </summary>
        /// <param name="nodeId"></param>
        void Delete(int nodeId);

        /// <summary>开始编辑节点名称。
        /// </summary>
        void BeginEdit();

        /// <summary>是否有编目数据被修改过。
        /// </summary>
        bool IsModified { get; }

        /// <summary>保存所有修改过的节点数据。
        /// </summary>
        bool SaveAllModifiedNodes();

        /// <summary>清除在树节点上的通过或打回的编目批注标记的显示
        /// </summary>
        void ClearMark();

        /// <summary>显示编目批注标记。
        /// </summary>
        /// <param name="markerList"></param>
        void DisplayMark(IEnumerable<MamAuditCataMarker> markerList);
    }
}
