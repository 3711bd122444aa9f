/*
 * Presents catalogue and audit data for the material selected in the workspace and keeps the menu
 * commands in step with it. A MaterialSelected event goes to DisplayMaterial, or waits in _initMat
 * until OnViewReady. DisplayMaterial first saves or sets aside the outgoing material's edits, then
 * hands the new material to the shared ICatalogStateService. Command handlers change state through
 * that service, then publish change events and call SetCommandStatus. Pending audit edits live in
 * _auditModified and _unsavedAuditMarkers, and the injected services must be set before any
 * handler runs.
 */
using System;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using System.Collections.Generic;
using System.Windows.Forms;
using Mam.Entity;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI.Commands;
using Mam;
using MamClient2.Infrastructure;


namespace MamClient2.CatalogueAuditPart
{
    /// <summary>
    /// 编目与审核模块显示文件的界面展示器
    /// 它主要处理编目与审核的显示,修改,审核,编目初始化的业务逻辑
    /// </summary>
    public class LayoutViewPresenter : Presenter<ILayoutView>
    {
        /// <summary>
        /// Audit markers edited but not submitted, keyed by material Id. DisplayMaterial stores
        /// them when the user switches away and restores them when that material comes back.
        /// DoMediaAudit removes them once an audit is submitted.
        /// </summary>
        Dictionary<int, IEnumerable<MamAuditCataMarker>> _unsavedAuditMarkers
            = new Dictionary<int, IEnumerable<MamAuditCataMarker>>();

        #region Service
        /// <summary>
        /// Holds the current material, the permission flags and the audit center. Every handler
        /// reads it.
        /// </summary>
        ICatalogStateService _cataStateSvc;
        /// <summary>
        /// 工作区-文件界面之间通讯的服务实例
        /// </summary>
        [ServiceDependency]
        public ICatalogStateService CataStateService
        {
            set { this._cataStateSvc = value; }
        }

        /// <summary>
        /// Used only to find the unpass branch of the current workflow node.
        /// </summary>
        IPatternLocator _patternLocator;
        [ServiceDependency]
        public IPatternLocator PatternLocator
        {
            set { this._patternLocator = value; }
        }

        /// <summary>
        /// Used only to confirm finishing the catalogue.
        /// </summary>
        IMessageBoxService _msgBoxSvc;
        [ServiceDependency]
        public IMessageBoxService MsgBoxSvc
        {
            set { this._msgBoxSvc = value; }
        }

        #endregion


        [EventPublication("MaterialChanged", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<Mam.Entity.Material>> MaterialUpdated;

        [EventPublication("WatchMaterialStatus", PublicationScope.Global)]
        public event EventHandler<MamEventArgs<Mam.Entity.Material>> WatchMaterialStatus;

        /// <summary>
        /// A request event: subscribers fill in the info object passed to them, and
        /// GetCatalogAuditModifyInfo reads it back.
        /// </summary>
        [EventPublication("RequireCatalogAuditModifyInfo", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<CatalogAuditDataModifyInfo>> RequireCatalogAuditModifyInfo;

        // 编目数据修改、转换规则修改或审核修改时发布该事件
        [EventPublication("CatalogOrAuditMaterialChanged", PublicationScope.WorkItem)]
        public event EventHandler<EventArgs> CatalogOrAuditMaterialChanged;

        /// <summary>
        /// Subscribers can set Data to false to report a failed save. FireSaveModifiedCatalogData
        /// returns that flag.
        /// </summary>
        [EventPublication("SaveModifiedCatalogData", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<bool>> SaveModifiedCatalogData;

        #region Event Subscription

        /// <summary>
        /// 注册Material选择事件
        /// 订阅了工作区发生的选中媒体项事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        [EventSubscription("MaterialSelected", ThreadOption.UserInterface)]
        public void OnMaterialSelected(object sender, MamEventArgs<Mam.Entity.Material> eventArgs)
        {
            // Before the view is ready, only the latest selection is kept, because each new one
            // overwrites _initMat.
            if (IsViewReady)
            {
                DisplayMaterial(eventArgs.Data);
            }
            else
            {
                _initMat = eventArgs.Data;
            }
        }
        
        /// <summary>
        /// 审核结果历史选择事件
        /// </summary>
        [EventSubscription("AuditResultSelected", ThreadOption.UserInterface)]
        public void OnAuditResultSelected(object sender, MamEventArgs<Mam.Entity.MamAuditResult> eventArgs)
        {
            // A null result is ignored. Otherwise its markers are shown as history in the audit
            // center.
            if (eventArgs.Data == null) return;
            _cataStateSvc.AuditCenter.SetHistoryMarkers(eventArgs.Data.CataMarkers);
        }
        #endregion

        public override void OnViewReady()
        {
            base.OnViewReady();

            // A double-click on a label runs the same command as the marker-message menu item.
            _cataStateSvc.AuditCenter.LabelDblClick += new EventHandler(auditCenter_LabelDblClick);
            _cataStateSvc.AuditCenter.SelectChange += new EventHandler(auditCenter_SelectChange);

            this.ShowViewInWorkspace<CataKeyframeView>("CatalogKeyFrameWorkspace");
            this.ShowViewInWorkspace<CataDataView>("CatalogNodeDataWorkspace");
            this.ShowViewInWorkspace<CataNodeTreeView>("CatalogNodeTreeWorkspace");

            // The audit command panel is shown only when auditing is enabled.
            View.AuditCommandPanelVisible = _cataStateSvc.EnableAudit;
            SetCommandStatus();

            // Shows a material that was selected before the view was ready.
            if (_initMat != null)
            {
                DisplayMaterial(_initMat);
            }
        }

        /// <summary>
        /// A new marker selection can change whether a message may be set, so command states are
        /// recomputed.
        /// </summary>
        void auditCenter_SelectChange(object sender, EventArgs e)
        {
            SetCommandStatus();
        }

        /// <summary>
        /// 为选中的标记设置备注信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void auditCenter_LabelDblClick(object sender, EventArgs e)
        {
            this.WorkItem.Commands["SetCataAuditMarkerMsg"].Execute();
        }

        /// <summary>
        /// Returns the unpass branch of the first workflow node whose wait or working state matches
        /// the material's state. If no node matches, it throws InvalidOperationException before the
        /// audit dialog is shown.
        /// </summary>
        List<ActionNodeType> AuditUnPassHandleNode()
        {
            MamPattern pttn = _patternLocator.GetPattern(_cataStateSvc.Mat.PatternId);
            foreach (IActionNode node in pttn.Workflow.Nodes)
            {
                if (node.WaitState == _cataStateSvc.Mat.State
                    || node.WorkingState == _cataStateSvc.Mat.State)
                {
                    return node.AuditExt.UnpassBranch;
                }
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Shared by the pass and unpass commands. If the dialog is cancelled, nothing changes.
        /// After a confirmed audit, the markers set aside for this material are dropped before the
        /// result is submitted, and the events fire afterwards.
        /// </summary>
        void DoMediaAudit(string title, string info, string msg, bool pass)
        {
            using (AuditMessageForm f = new AuditMessageForm(title, info, msg, pass))
            {
                if (!pass)
                {
                    f.DisplayHandleNode(AuditUnPassHandleNode());
                }

                if (f.ShowDialog() != DialogResult.OK)
                    return;

                // 审核完成后清除标记中的未保存媒体项
                _unsavedAuditMarkers.Remove(_cataStateSvc.Mat.Id);

                // Pass sends only the message. Unpass also sends the node type chosen in the
                // dialog.
                if (pass)
                {
                    _cataStateSvc.Pass(f.Msg);
                }
                else
                {
                    _cataStateSvc.Unpass(f.Msg, f.NodeType);
                }
            }

            // Submitted markers are no longer pending, so the next switch does not set them aside.
            _auditModified = false;

            FireCatalogOrAuditMaterialChanged();
            SetCommandStatus();
            FireMaterialUpdated(_cataStateSvc.Mat);
            FireWatchMaterialStatus(_cataStateSvc.Mat);
        }

        /// <summary>
        /// The order matters because the outgoing material is saved and its markers set aside
        /// before SetMaterial replaces Mat. For example, the user edits markers on material 5 and
        /// then selects 8: the markers are stored under key 5. Selecting 5 again restores them.
        /// </summary>
        void DisplayMaterial(Mam.Entity.Material mat)
        {
            CatalogAuditDataModifyInfo info = GetCatalogAuditModifyInfo();
            // The save result is not checked here, so the switch goes ahead whatever the save
            // reports.
            if (info.CatalogueModified)
            {
                FireSaveModifiedCatalogData();
            }
            if(_auditModified)
            {
                // Mat is still the outgoing material at this point.
                _unsavedAuditMarkers[_cataStateSvc.Mat.Id] = _cataStateSvc.AuditCenter.AuditPackMarkers;
            }            

            _cataStateSvc.SetMaterial(mat);

            // Stored markers replace whatever SetMaterial loaded. They stay in the dictionary
            // until an audit is submitted.
            if (_unsavedAuditMarkers.ContainsKey(mat.Id))
            {
                _cataStateSvc.AuditCenter.AuditPackMarkers = _unsavedAuditMarkers[mat.Id];
            }

            // After a restore the flag is still cleared, so the markers are stored again only
            // after new edits.
            _auditModified = false;

            // Displays the service's Mat rather than the mat parameter.
            View.Display(_cataStateSvc.Mat);

            FireCatalogOrAuditMaterialChanged();
            SetCommandStatus();
        }

        public void OnCloseView()
        {
            this.CloseView();
        }

        /// <summary>
        /// 修改菜单命令的状态
        /// </summary>
        void SetCommandStatus()
        {
            // 编目服务提供的命令状态
            WorkItem.Commands["SaveCatalogue"].Status = _cataStateSvc.CanUpdate ? CommandStatus.Enabled : CommandStatus.Disabled;
            // FinishCatalogue is enabled only for users who may update but not audit.
            WorkItem.Commands["FinishCatalogue"].Status = !_cataStateSvc.CanAudit && _cataStateSvc.CanUpdate ? CommandStatus.Enabled : CommandStatus.Disabled;

            // 审核服务提供的命令状态
            WorkItem.Commands["SetCataAuditMarkerMsg"].Status = _cataStateSvc.CanAudit && _cataStateSvc.AuditCenter.UserCanSetMessage ? CommandStatus.Enabled : CommandStatus.Disabled;
            // Pass and unpass need audit permission and the audit center in Audit mode.
            WorkItem.Commands["CataAuditPass"].Status = _cataStateSvc.CanAudit && _cataStateSvc.AuditCenter.AuditMode == CataAuditMode.Audit ? CommandStatus.Enabled : CommandStatus.Disabled;
            // Unpass copies the Pass status that was just set.
            WorkItem.Commands["CataAuditUnpass"].Status = WorkItem.Commands["CataAuditPass"].Status;
        }

        #region 命令处理方法

        #region 编目命令
        // 写出数据回数据源
        [CommandHandler("SaveCatalogue")]
        public void SaveCatalogueCmd(object sender, EventArgs args)
        {
            // The save result is not checked. Command states are refreshed afterwards.
            FireSaveModifiedCatalogData();
            SetCommandStatus();
        }

        // 生效编目数据
        [CommandHandler("FinishCatalogue")]
        public void FinishCatalogueCmd(object sender, EventArgs args)
        {
            // Answering no does nothing.
            if (_msgBoxSvc.AskYesNo(Resources.QuestionFinishCatalogueAndApply, Resources.ApplyCatalog))
            {
                // If any subscriber reports a failed save, the catalogue is not submitted.
                if (FireSaveModifiedCatalogData() == false)
                {
                    return;
                }

                // After submission, the same notifications run in the same order as after an
                // audit.
                _cataStateSvc.SubmitCatalogue();

                FireCatalogOrAuditMaterialChanged();
                SetCommandStatus();
                FireMaterialUpdated(_cataStateSvc.Mat);
                FireWatchMaterialStatus(_cataStateSvc.Mat);
            }
        }
        #endregion

        #region 审核命令

        /// <summary>
        /// 为选中的标记设置备注信息
        /// </summary>
        [CommandHandler("SetCataAuditMarkerMsg")]
        public void SetCataAuditMarkerMsgCmd(object sender, EventArgs args)
        {
            // Cancelling the dialog leaves the markers and _auditModified unchanged.
            using (MessageInputForm f = new MessageInputForm(Resources.InputMarkMessage))
            {
                if (f.ShowDialog() != DialogResult.OK)
                    return;

                _cataStateSvc.AuditCenter.SetMessageToSelectedMarkers(f.Msg);
            }
            // Marks the current material's markers to be set aside on the next material switch.
            _auditModified = true;
        }

        /// <summary>
        /// 审核通过
        /// </summary>
        [CommandHandler("CataAuditPass")]
        public void CataAuditPassCmd(object sender, EventArgs args)
        {
            // Runs the shared audit flow with pass set to true.
            DoMediaAudit(Resources.CataAudit, Resources.CataAuditPass_PleaseInputMsg, Resources.Pass, true);
        }

        /// <summary>
        /// 审核不能通过
        /// </summary>
        [CommandHandler("CataAuditUnpass")]
        public void CataAuditUnpassCmd(object sender, EventArgs args)
        {
            // Runs the shared audit flow with pass set to false, which also asks for the unpass
            // branch node.
            DoMediaAudit(Resources.CataAudit, Resources.CataAuditUnpass_PleaseInputMsg, Resources.Unpass, false);
        }
        #endregion

        #endregion

        #region Fire Events
        /// <summary>
        /// Subscribers receive null as the event arguments.
        /// </summary>
        protected virtual void FireCatalogOrAuditMaterialChanged()
        {
            if (CatalogOrAuditMaterialChanged != null)
            {
                CatalogOrAuditMaterialChanged(this, null);
            }
        }

        bool FireSaveModifiedCatalogData()
        {
            // Starts as true, so with no subscriber the save counts as a success.
            MamEventArgs<bool> e = new MamEventArgs<bool>(true);

            if (SaveModifiedCatalogData != null)
            {
                SaveModifiedCatalogData(this, e);
            }

            return e.Data;
        }

        CatalogAuditDataModifyInfo GetCatalogAuditModifyInfo()
        {
            // With no subscriber, the object is returned exactly as constructed.
            CatalogAuditDataModifyInfo info = new CatalogAuditDataModifyInfo();

            if (RequireCatalogAuditModifyInfo != null)
            {
                RequireCatalogAuditModifyInfo(this, new MamEventArgs<CatalogAuditDataModifyInfo>(info));
            }

            return info;
        }

        protected virtual void FireWatchMaterialStatus(Mam.Entity.Material mat)
        {
            if (WatchMaterialStatus != null)
            {
                WatchMaterialStatus(this, new MamEventArgs<Mam.Entity.Material>(mat));
            }
        }

        protected virtual void FireMaterialUpdated(Mam.Entity.Material mat)
        {
            if (MaterialUpdated != null)
            {
                MaterialUpdated(this, new MamEventArgs<Mam.Entity.Material>(mat));
            }
        }
        #endregion

        #region StationMenu
        [EventSubscription("MamStationActived", ThreadOption.UserInterface)]
        public void OnStationActived(object sender, EventArgs eventArgs)
        {
            // Builds the menus on each station activation. They use the EnableUpdate and
            // EnableAudit flags, not the per-material CanUpdate and CanAudit flags.
            IShellUIExtensionService ui = WorkItem.Services.Get<IShellUIExtensionService>();

            if (_cataStateSvc.EnableUpdate)
            {
                ui.AddTopMenu(Resources.Catalog);
                ui.AddSubmenuItemAndButton(Resources.Catalog, WorkItem.Commands["BatchImportCatalogue"], Resources.BatchCataImport, Resources.page_white_put);
                ui.AddSubmenuItemAndButton(Resources.Catalog, WorkItem.Commands["CreateCatalogueNode"],  Resources.CreateNode,      Resources.connect);
                ui.AddSubmenuItemAndButton(Resources.Catalog, WorkItem.Commands["DeleteCatalogueNode"],  Resources.DeleteNode,      Resources.disconnect);
                ui.AddSubmenuItemAndButton(Resources.Catalog, WorkItem.Commands["SaveCatalogue"],        Resources.SaveCatalog,     Resources.disk);
                ui.AddSubmenuItemAndButton(Resources.Catalog, WorkItem.Commands["FinishCatalogue"],      Resources.ApplyCatalog,    Resources.spellcheck);
            }

            if (_cataStateSvc.EnableAudit)
            {
                ui.AddTopMenu(Resources.CataAudit);
                // A separator keeps the audit buttons apart from the earlier ones on the toolbar.
                ui.AddToolBarSeparator();
                ui.AddSubmenuItemAndButton(Resources.CataAudit, WorkItem.Commands["SetCataAuditMarkerMsg"], Resources.CreateNewMark, Resources.exclamation);
                ui.AddSubmenuItemAndButton(Resources.CataAudit, WorkItem.Commands["CataAuditPass"],   Resources.Pass,   Resources.accept);
                ui.AddSubmenuItemAndButton(Resources.CataAudit, WorkItem.Commands["CataAuditUnpass"], Resources.Unpass, Resources.cross);
            }
        }
        #endregion

        /// <summary>
        /// 视图尚未就绪时选中的媒体项，待视图就绪后显示
        /// </summary>
        private Material _initMat;
        /// <summary>
        /// Set by the marker-message command and cleared by DisplayMaterial and DoMediaAudit.
        /// </summary>
        private bool _auditModified;
    }
}
