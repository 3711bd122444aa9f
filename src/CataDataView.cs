/*
 * Keeps one docked panel per catalogue tree node inside this DevExpress user control, and shows
 * only the panel of the node chosen. The injected presenter links itself back as the view and is
 * told on load that the view is ready. Each child control carries its EntityPanelWrapper in Tag,
 * and every member finds node ids, data and edit state through that Tag. The shared `_activeCtrl`
 * field holds the visible panel. It is updated by Display, DeleteNode and Clear.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.CompositeUI.SmartParts;
using DevExpress.XtraTreeList;
using Mam;
using Mam.EntityTransfer;
using Mam.EntityTransfer.Desc;
using DevExpress.XtraEditors;

namespace MamClient2.CatalogueAuditPart {
    [SmartPart]
    public class CataDataView : XtraUserControl, ICataDataView {
        /// <summary>
        /// Set by ObjectBuilder at build time. The setter also assigns the presenter's View, so it
        /// has to run before OnLoad calls OnViewReady.
        /// </summary>
        [CreateNew]
        public CataDataViewPresenter Presenter {
            set {
                _presenter = value;
                _presenter.View = this;
            }
        }

        /// <summary>
        /// The one panel now visible, or null when none is shown.
        /// </summary>
        System.Windows.Forms.Control _activeCtrl;
        CataDataViewPresenter _presenter;
        private System.ComponentModel.IContainer components;

        public CataDataView() {
            InitializeComponent();
        }

        /// <summary>
        /// The presenter is told first, before base.OnLoad raises the Load event.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            _presenter.OnViewReady();
            base.OnLoad(e);
        }

        #region 辅助函数
        /// <summary>
        /// Hiding the old panel before another is shown keeps at most one panel visible among the
        /// docked, overlapping panels.
        /// </summary>
        private void HideActiveControl() {
            if (_activeCtrl != null) {
                _activeCtrl.Visible = false;
                _activeCtrl = null;
            }
        }

        void panelWrapper_DataModifiedEvent(object sender, EventArgs e) {

        }
        #endregion 辅助函数

        #region ICataDataView 成员
        //清除所有数据节点Panel,常用于刷新树之后
        public void Clear() {
            // Dropping the active reference keeps it from pointing at a removed panel; the removed
            // panels are disposed.
            HideActiveControl();
            // The children are copied out first so they can still be disposed after Controls.Clear
            // has emptied the collection.
            Control[] panels = new Control[this.Controls.Count];
            this.Controls.CopyTo(panels, 0);
            this.Controls.Clear();
            foreach (Control c in panels)
                c.Dispose();
        }

        /// <summary>
        /// A panel is built once per node id and reused later, so unsaved edits survive switching
        /// nodes. For example, showing node 7, then 9, then 7 again makes the first panel visible
        /// again. A null node only hides the active panel and returns null.
        /// </summary>
        public IMarkLabelContainer Display(CataTreeNode node) {
            HideActiveControl();
            if (node != null) {
                foreach (Control c in this.Controls) {
                    EntityPanelWrapper panel_wrapper = c.Tag as EntityPanelWrapper;
                    if (panel_wrapper.NodeId == node.Id) {
                        c.Visible = true;
                        _activeCtrl = c;
                        return panel_wrapper.LabelContainer;
                    }
                }

                //not found
                PanelControl panel = new PanelControl();
                panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
                panel.Dock = DockStyle.Fill;
                this.Controls.Add(panel);

                // The description comes from the runtime type of node.Data, and the layout comes
                // from the presenter.
                IEntityDesc ed = Singleton<EntityDescFactory>.Instance.Create(node.Data.GetType());
                IEntityLayout el = _presenter.GetEntityLayout(node.Data);
                EntityPanelWrapper wrapper = new EntityPanelWrapper(panel, node.Id, ed, el, node.Data);
                wrapper.DataModifiedEvent += new EventHandler<EventArgs>(panelWrapper_DataModifiedEvent);
                // Later lookups by node id, Readonly, IsModified and saving all reach the wrapper
                // through this Tag.
                panel.Tag = wrapper;
                _activeCtrl = panel;
                return wrapper.LabelContainer;
            }

            return null;
        }

        /// <summary>
        /// The getter reports only the active panel and returns true when none is shown. The setter
        /// changes every panel, hidden ones included.
        /// </summary>
        public bool Readonly {
            get {
                EntityPanelWrapper act_wrapper = GetActivePanel();
                if (act_wrapper == null)
                    return true;
                return act_wrapper.DataPanel.ReadyOnly;
            }
            set {
                foreach (Control c in this.Controls) {
                    EntityPanelWrapper panel_wrapper = c.Tag as EntityPanelWrapper;
                    if (panel_wrapper.DataPanel.ReadyOnly != value)
                        panel_wrapper.DataPanel.ReadyOnly = value;
                }
            }
        }

        EntityPanelWrapper GetActivePanel() {
            if (_activeCtrl == null)
                return null;
            return _activeCtrl.Tag as EntityPanelWrapper;
        }

        //检查所有Panel是否已修改
        public bool IsModified {
            // Returns true at the first modified panel found. It returns false when there are no
            // panels.
            get {
                foreach (Control c in this.Controls) {
                    EntityPanelWrapper panel_wrapper = c.Tag as EntityPanelWrapper;
                    if (panel_wrapper.DataPanel.IsModified)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Panels are handled in child order. GetData copies the edited values into NodeData, and
        /// the presenter then saves them. On the first GetData failure the error is shown and false
        /// is returned. Panels saved before that point stay saved, and their flags stay cleared.
        /// </summary>
        public bool SaveAllModifiedNodes() {
            string err = null;
            foreach (Control c in this.Controls) {
                EntityPanelWrapper panel_wrapper = c.Tag as EntityPanelWrapper;
                if (panel_wrapper.DataPanel.IsModified) {
					if (!panel_wrapper.DataPanel.GetData(panel_wrapper.NodeData, out err)) {
						_presenter.MsgBoxSvc.ShowError(err);
						return false;
					}
					_presenter.SaveNodeData(panel_wrapper.NodeId, panel_wrapper.NodeData);
                    // Clearing the flag makes a later call skip this panel unless it is edited
                    // again.
                    panel_wrapper.DataPanel.ClearModifyFlag();
                }
            }
            return true;
        }

        /// <summary>
        /// An unknown id leaves everything unchanged.
        /// </summary>
        public void DeleteNode(int nodeId) {
            foreach (Control c in this.Controls) {
                EntityPanelWrapper panel_wrapper = c.Tag as EntityPanelWrapper;
                if (panel_wrapper.NodeId == nodeId) {
                    c.Visible = false;
                    if (c == _activeCtrl)
                        _activeCtrl = null;
                    // Returning right after Remove keeps the loop from going on over a changed
                    // collection; only the first matching panel is removed, and it is disposed.
                    this.Controls.Remove(c);
                    c.Dispose();
                    return;
                }
            }
        }
        #endregion ICataDataView 成员


        /// <summary>
        /// The presenter is disposed together with the view.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (_presenter != null)
                    _presenter.Dispose();

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
