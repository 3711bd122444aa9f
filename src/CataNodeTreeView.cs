/*
 * Shows the catalogue node tree as a DevExpress TreeList bound to a BindingSource of CataTreeNode,
 * with Id and ParentId building the hierarchy from a flat list. The injected presenter is linked
 * back to this view. OnLoad wires the context-menu items to work-item commands and then reports
 * readiness. Adding and deleting nodes go through the binding source, so the tree follows the
 * list. Focus changes reach the presenter except while _updator is busy during Display. Marker
 * methods switch node images between the defaults 0 and 1 and the error image 2.
 */
using System;
using System.Windows.Forms;

using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.Utility;

namespace MamClient2.CatalogueAuditPart
{
    [SmartPart]
    public class CataNodeTreeView
        : DevExpress.XtraEditors.XtraUserControl, ICataNodeTreeView
    {
        /// <summary>
        /// Display runs inside this operation's scope, and focused-node changes raised during the
        /// scope are not passed on to the presenter.
        /// </summary>
        private Mam.LongTimeUpdateOperation _updator = new Mam.LongTimeUpdateOperation();
        private CataNodeTreeViewPresenter _presenter;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraTreeList.TreeList treeList1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colName;
        private System.Windows.Forms.BindingSource cataTreeNodeBindingSource;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem addNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem delNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameNodeToolStripMenuItem;
        private System.Windows.Forms.ImageList imageList1;

        public CataNodeTreeView()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            // The presenter has to be injected before loading, because its work item supplies the
            // commands that the menu items invoke.
            this._presenter.WorkItem.Commands["CreateCatalogueNode"].AddInvoker(this.addNodeToolStripMenuItem, "Click");
            this._presenter.WorkItem.Commands["DeleteCatalogueNode"].AddInvoker(this.delNodeToolStripMenuItem, "Click");
            this._presenter.WorkItem.Commands["RenameCatalogueNode"].AddInvoker(this.renameNodeToolStripMenuItem, "Click");
            // The presenter is told the view is ready before base.OnLoad raises the Load event.
            this._presenter.OnViewReady();

            base.OnLoad(e);
        }

        private void treeList1_NodeChanged(object sender, DevExpress.XtraTreeList.NodeChangedEventArgs e)
        {
            if (e.ChangeType == DevExpress.XtraTreeList.NodeChangeTypeEnum.Add)
            {
                // Newly added nodes get selected image 1, the same default that ClearNodesMark
                // restores.
                e.Node.SelectImageIndex = 1;
            }
        }

        private void treeList1_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            // Focus set after Display's busy scope closes is the change the presenter hears about.
            if (! this._updator.IsBusy)
            {
                this._presenter.SelectedNodeChanged();
            }
        }

        #region ICataNodeTreeView 成员

        /// <summary>
        /// 显示目录树: 清空原有树，逐一添加新的数据，
        /// 完成后展开全部；如果有节点，则选中第一个节点。
        /// </summary>
        /// <param name="nodeList"></param>
        public void Display(System.Collections.Generic.IEnumerable<CataTreeNode> nodeList)
        {
            using (this._updator.Run())
            {
                // The count is taken once and index 0 is removed each time. Because the remaining
                // items shift down after every removal, this empties the list.
                int dataCount = this.cataTreeNodeBindingSource.Count;
                for (int i = 0; i < dataCount; i++)
                {
                    this.cataTreeNodeBindingSource.RemoveAt(0);
                }
                foreach (CataTreeNode node in nodeList)
                {
                    this.cataTreeNodeBindingSource.Add(node);
                }

                this.treeList1.ExpandAll();

                // Focus is cleared inside the busy scope, so this change is not reported.
                this.treeList1.FocusedNode = null;
            }

            // With an empty list, focus stays null and the presenter is not told of any change.
            if (cataTreeNodeBindingSource.Count > 0)
            {
                treeList1.FocusedNode = treeList1.Nodes[0];
            }
        }

        /// <summary>
        /// 新增节点: 新建成功后，将维护一个 <see cref="BindingSource"/> 列表
        /// ，并把新的节点加入到列表中，
        /// 列表加载成功后会自动在目录树种添加一个新的节点，
        /// 接着将新加的节点设置为焦点，选择新节点。
        /// </summary>
        /// <param name="node"></param>
        public void Add(CataTreeNode node)
        {
            // The index returned by Add is used as the tree node ID. Here, in SelectedCataNode and
            // in MarkNodes, the code treats tree node IDs as indexes into the binding source list.
            int insertPos = this.cataTreeNodeBindingSource.Add(node);

            treeList1.FocusedNode = treeList1.FindNodeByID(insertPos);
        }

        /// <summary>
        /// 获取目录树中选择的节点：
        /// 当用户在目录树种选择了某个节点时,返回 CataTreeNode 实体对象，
        /// 否则返回 null（当前已经没有任何节点或用户没有选中某一个节点）
        /// </summary>
        public CataTreeNode SelectedCataNode
        {
            get
            {
                // The first selected node is used, not the focused one.
                if (treeList1.Selection.Count == 0)
                {
                    return null;
                }
                return cataTreeNodeBindingSource.List[treeList1.Selection[0].Id] as CataTreeNode;
            }
        }

        /// <summary>
        /// 删除节点 : 在 <see cref="BindingSource"/> 列表中找到并删除要删除的节点，
        /// 列表成功删除成功也会自动将目录树中的该节点删除。
        /// </summary>
        /// <param name="nodeId"></param>
        public void Delete(int nodeId)
        {
            System.Collections.Generic.List<CataTreeNode> delNodeList = new System.Collections.Generic.List<CataTreeNode>();
            // The node and all its descendants are collected first, so removing a parent also
            // removes its whole subtree from the list.
            this.CollectNodeAndChilds(nodeId, delNodeList);
            foreach (CataTreeNode node in delNodeList)
            {
                cataTreeNodeBindingSource.Remove(node);
            }
        }
        public void CollectNodeAndChilds(int nodeId, System.Collections.Generic.List<CataTreeNode> nodeList)
        {
            // For nodes 1 (root), 2 (parent 1) and 3 (parent 2), a call with 1 adds node 1 and
            // recurses on 2. That call adds node 2 and recurses on 3, which adds node 3.
            foreach(CataTreeNode node in cataTreeNodeBindingSource.List)
            {
                if (node.Id == nodeId)
                {
                    nodeList.Add(node);
                }
                if (node.ParentId == nodeId)
                {
                    this.CollectNodeAndChilds(node.Id, nodeList);
                }
            }
        }
        /// <summary>
        /// 重命名
        /// <remarks>
        /// 修改后, 目录树中的相应节点会自动修改，同时 <see cref="BindingSource"/> 列表
        /// 中相应节点的数据也会修改，因为他们绑定了同个数据源。
        /// </remarks>
        /// </summary>
        public void BeginEdit()
        {
            this.treeList1.ShowEditor();
        }

        /// <summary>
        /// 控制目录树的节点是否只读: true ------ 只读
        /// </summary>
        public bool Readonly
        {
            get
            {
                return !this.treeList1.OptionsBehavior.Editable;
            }
            set
            {
                this.treeList1.OptionsBehavior.Editable = !value;
            }
        }

        /// <summary>
        /// check whether exist modified-not-saved node.
        ///  
        /// </summary>
        public bool IsModified
        {
            get
            {
                // Returns true as soon as any node is modified, and false for an empty list.
                foreach(CataTreeNode node in cataTreeNodeBindingSource.List)
                {
                    if (node.IsModified)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// try to save all modified nodes.
        /// </summary>
        public bool SaveAllModifiedNodes()
        {
            // Each modified node is saved through the presenter, and true is returned once the
            // loop ends.
            foreach (CataTreeNode node in cataTreeNodeBindingSource.List)
            {
                if (node.IsModified)
                {
                    this._presenter.SaveNode(node);
                }
            }
            return true;
        }

        #endregion
        public void ClearMark()
        {
            this.ClearNodesMark(this.treeList1.Nodes);
        }
        /// <summary>
        /// Restores images 0 and 1 on every level of the tree, assigning only where the value
        /// differs.
        /// </summary>
        private void ClearNodesMark(DevExpress.XtraTreeList.Nodes.TreeListNodes nodes)
        {
            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode treeNode in nodes)
            {
                if (treeNode.ImageIndex != 0)
                {
                    treeNode.ImageIndex = 0;
                }
                if (treeNode.SelectImageIndex != 1)
                {
                    treeNode.SelectImageIndex = 1;
                }

                this.ClearNodesMark(treeNode.Nodes);
            }
        }
        public void DisplayMark(System.Collections.Generic.IEnumerable<Mam.Entity.MamAuditCataMarker> markerList)
        {
            this.MarkNodes(this.treeList1.Nodes, markerList);
        }
        private void MarkNodes(DevExpress.XtraTreeList.Nodes.TreeListNodes nodes, System.Collections.Generic.IEnumerable<Mam.Entity.MamAuditCataMarker> markerList)
        {
            CataTreeNode cataNode;
            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode treeNode in nodes)
            {
                // Each node is reset before the markers are checked, so marks from an earlier call
                // are cleared. A node whose id matches any marker gets image 2 for both states.
                treeNode.ImageIndex = 0;
                treeNode.SelectImageIndex = 1;

                foreach (Mam.Entity.MamAuditCataMarker marker in markerList)
                {
                    cataNode = this.cataTreeNodeBindingSource.List[treeNode.Id] as CataTreeNode;

                    if (marker.NodeId == cataNode.Id)
                    {
                        treeNode.ImageIndex = 2;
                        treeNode.SelectImageIndex = 2;
                        break;
                    }//if
                }//for

                MarkNodes(treeNode.Nodes, markerList);
            }//foreach
        }

        [CreateNew]
        public CataNodeTreeViewPresenter Presenter
        {
            set
            {
                this._presenter = value;
                // CreateNew has ObjectBuilder create a fresh presenter, and this setter links that
                // presenter back to this view.
                this._presenter.View = this;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._presenter != null)
                {
                    // The view owns its presenter and disposes it along with itself.
                    this._presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// KeyFieldName Id and ParentFieldName ParentId let the TreeList build the hierarchy from
        /// the flat binding list. Image keys 0, 1 and 2 are the indexes that the marking methods
        /// assign.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CataNodeTreeView));
            this.treeList1 = new DevExpress.XtraTreeList.TreeList();
            this.colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.delNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cataTreeNodeBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cataTreeNodeBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // treeList1
            // 
            this.treeList1.Appearance.TreeLine.BackColor = System.Drawing.Color.DarkGray;
            this.treeList1.Appearance.TreeLine.Options.UseBackColor = true;
            this.treeList1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colName});
            this.treeList1.ContextMenuStrip = this.contextMenuStrip1;
            this.treeList1.DataSource = this.cataTreeNodeBindingSource;
            this.treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList1.KeyFieldName = "Id";
            this.treeList1.Location = new System.Drawing.Point(0, 0);
            this.treeList1.Name = "treeList1";
            this.treeList1.OptionsBehavior.ImmediateEditor = false;
            this.treeList1.OptionsSelection.InvertSelection = true;
            this.treeList1.OptionsView.ShowHorzLines = false;
            this.treeList1.OptionsView.ShowIndicator = false;
            this.treeList1.OptionsView.ShowVertLines = false;
            this.treeList1.ParentFieldName = "ParentId";
            this.treeList1.SelectImageList = this.imageList1;
            this.treeList1.Size = new System.Drawing.Size(396, 395);
            this.treeList1.TabIndex = 0;
            this.treeList1.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList1_FocusedNodeChanged);
            this.treeList1.NodeChanged += new DevExpress.XtraTreeList.NodeChangedEventHandler(this.treeList1_NodeChanged);
            // 
            // colName
            // 
            this.colName.Caption = Resources.CatalogNode;
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 54;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addNodeToolStripMenuItem,
            this.delNodeToolStripMenuItem,
            this.renameNodeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(119, 70);
            // 
            // addNodeToolStripMenuItem
            // 
            this.addNodeToolStripMenuItem.Name = "addNodeToolStripMenuItem";
            this.addNodeToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.addNodeToolStripMenuItem.Text = Resources.CreateNode;
            // 
            // delNodeToolStripMenuItem
            // 
            this.delNodeToolStripMenuItem.Name = "delNodeToolStripMenuItem";
            this.delNodeToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.delNodeToolStripMenuItem.Text = Resources.DeleteNode;
            // 
            // renameNodeToolStripMenuItem
            // 
            this.renameNodeToolStripMenuItem.Name = "renameNodeToolStripMenuItem";
            this.renameNodeToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.renameNodeToolStripMenuItem.Text = Resources.Rename;
            // 
            // cataTreeNodeBindingSource
            // 
            this.cataTreeNodeBindingSource.DataSource = typeof(CataTreeNode);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "doc_text_image.png");
            this.imageList1.Images.SetKeyName(1, "doc_page.png");
            this.imageList1.Images.SetKeyName(2, "error.png");
            // 
            // CataNodeTreeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeList1);
            this.Name = "CataNodeTreeView";
            this.Size = new System.Drawing.Size(396, 395);
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cataTreeNodeBindingSource)).EndInit();
            this.ResumeLayout(false);
        }
    }//class
}//namespace
