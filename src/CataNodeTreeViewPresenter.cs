/*
 * Presenter for the catalogue node tree, and also the state listener that the audit center uses to
 * show or clear markers in the view. When the view is ready it registers itself with the
 * AuditCenter held by the catalog state service. Tree commands go to that service and to the view,
 * and command status is refreshed from CanUpdate and the selected node. Changes of node selection
 * go out as WorkItem events that drive the player. It subscribes to WorkItem events that reload
 * the tree, report unsaved changes, save, and take in/out points from the player.
 */
using System;

using Mam;
using Mam.Entity;

using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;

using MamClient2.Infrastructure.Interface;
using Mam.EntityTransfer;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace MamClient2.CatalogueAuditPart
{
    public class CataNodeTreeViewPresenter
        : Presenter<ICataNodeTreeView>
        , IMarkLabelStateListener
    {
        [EventPublication("AfterCatalogNodeDeleted", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<int>> AfterCatalogNodeDeleted;
        [EventPublication("GoToStreamFrame", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<TimeCode>> GotoStreamFrame;
        [EventPublication("MediaTimeSpanChanged", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<KeyValuePair<double, double>>> MediaTimeSpanChanged;
        [EventPublication("CatalogNodeChanged", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<CataTreeNode>> CatalogNodeChanged;
        [EventPublication("PlayerMarkButtonVisibleChanged", PublicationScope.WorkItem)]
        public event EventHandler<EventArgs> PlayerMarkButtonVisibleChanged;
        //前台给状态机，状态机通过信号调用前台封装方法
        void IMarkLabelStateListener.Clear()
        {
            View.ClearMark();
        }
        void IMarkLabelStateListener.Display(CataAuditDataPackage pack)
        {
            View.DisplayMark(pack.Markers);
        }
        [ServiceDependency]
        public ICatalogStateService CataStateService
        {
            set { _cataStateSvc = value; }
        }
        [ServiceDependency]
        public IPatternLocator PatternLocator
        {
            set { _patternLocator = value; }
        }
        public override void OnViewReady()
        {
            base.OnViewReady();
            // Only after this call do the audit center's FillLabels results reach this view.
            _cataStateSvc.AuditCenter.SetStateListener(this);
            SetCommandStatus();
        }
        public void OnCloseView()
        {
            CloseView();
        }


        public void SaveNode(CataTreeNode node)
        {
            node.SaveToServer(_cataStateSvc);
        }

        public void SelectedNodeChanged()
        {
            // Command status is refreshed first so it matches the new selection;
            // CatalogNodeChanged is raised even when the selection is null.
            SetCommandStatus();
            CataTreeNode node = View.SelectedCataNode;
            FireCatalogNodeChanged(node);
            if (node != null)
            {
                // Player events are raised only for a real node: the player mode follows
                // CanUpdate, the time span is the node's in and out points, and playback seeks to
                // the in point.
                FirePlayerMarkButtonVisibleChanged(
                        _cataStateSvc.CanUpdate ? PlayerPartMode.CatalogAvaiable : PlayerPartMode.Transparent
                    );

                FireMediaTimeSpanChanged(node.InPoint, node.OutPoint);

                GotoMediaPosition(node.InPoint);
            }
        }

        private void SetCommandStatus()
        {
            CataTreeNode node = View.SelectedCataNode;
            // Create needs only update rights; Delete and Rename also need a selected node, so
            // their handlers can rely on one being selected.
            WorkItem.Commands["CreateCatalogueNode"].Status
               = _cataStateSvc.CanUpdate ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["DeleteCatalogueNode"].Status
                = _cataStateSvc.CanUpdate && node != null ? CommandStatus.Enabled : CommandStatus.Disabled;

            WorkItem.Commands["RenameCatalogueNode"].Status
                = _cataStateSvc.CanUpdate && node != null ? CommandStatus.Enabled : CommandStatus.Disabled;
        }

        [CommandHandler("BatchImportCatalogue")]
        public void BatchImportCatalogueCmd(object sender, EventArgs args)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Title = Resources.PickCatalogFile;
            dlg.Filter = "Excel|*.XLS|All Files (*.*)|*.*";
            dlg.Multiselect = false;
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            //打开导入文件
            IBatchCatalogImportFileService fsvc = WorkItem.Services.Get<IBatchCatalogImportFileService>();
            IBatchCatalogImportFile file = fsvc.Open(dlg.FileName);

            IBatchCatalogService batchSvc = WorkItem.Services.Get<IBatchCatalogService>();
            // Row 0 of the file supplies the column names, so import starts at row 1; for example,
            // a file of 11 rows gives 10 reporter steps and 10 result rows.
            batchSvc.SetColumnNames(file.GetRow(0));

            //导入过程
            Cursor.Current = Cursors.WaitCursor;
            List<BatchCataResultRow> resultRows = new List<BatchCataResultRow>();
            using (IProcessReporter rpt = WorkItem.Services
                            .Get<IProcessReporterService>()
                            .CreateReporter(Resources.BatchCataImport, file.RowCount - 1))
            {
                for (int i = 1; i < file.RowCount; ++i)
                {
                    rpt.Next(string.Format(Resources.ImportLineX, i));
                    // Cancel is checked after Next, so the row just announced is not imported and
                    // is missing from the results.
                    if (rpt.IsPendingCancel)
                        break;
                    List<string> nodeItemDatas = file.GetRow(i);
                    int matId = 0;
                    string errorMsg = string.Empty;
                    bool isSucceeded = batchSvc.Import(nodeItemDatas, out matId, out errorMsg);
                    // Each row is recorded with its file row index, whether it passed or failed,
                    // so the result form can show every attempt.
                    resultRows.Add(new BatchCataResultRow(i, isSucceeded, matId, errorMsg));
                }
            }
            Cursor.Current = Cursors.Default;

            //显示导入结果
            BatchCataImportResultForm resultForm = new BatchCataImportResultForm(resultRows);
            resultForm.ShowDialog();
        }


        [CommandHandler("CreateCatalogueNode")]
        public void CreateCatalogueNodeCmd(object sender, EventArgs args)
        {
            CataTreeNode node = View.SelectedCataNode; //创建本级
            
            // The selected node, or null when none is selected, is passed as the level for the new
            // node, and the range allowed is 0 to the material's MediaLen.
            CreateCatalogueForm form = new CreateCatalogueForm(
                _cataStateSvc.Mat,
                _patternLocator.GetPattern(_cataStateSvc.Mat.PatternId),
                node == null ? null : node.CataNode,
                0, _cataStateSvc.Mat.MediaLen);
            if (form.ShowDialog() != DialogResult.OK)
                return;
            // AddNode returns a key/value pair that becomes the new tree node, so the view shows
            // what the service stored.
            var nodeInfo = _cataStateSvc.AddNode(form.TheNode);
            View.Add(new CataTreeNode(nodeInfo.Key, nodeInfo.Value));
        }

        [CommandHandler("DeleteCatalogueNode")]
        public void DeleteCatalogueNodeCmd(object sender, EventArgs args)
        {
            CataTreeNode node = View.SelectedCataNode;

            //使用直接删除服务功能的数据删除，因为考虑节点要随意换位置的情况
            _cataStateSvc.DelNode(node.Id);
            View.Delete(node.Id);
            FireAfterCatalogNodeDeleted(node.Id);
        }

        [CommandHandler("RenameCatalogueNode")]
        public void RenameCatalogueNodeCmd(object sender, EventArgs args)
        {
            View.BeginEdit();
        }


        [EventSubscription("CatalogOrAuditMaterialChanged", ThreadOption.UserInterface)]
        public void OnCatalogOrAuditMaterialChanged(object sender, EventArgs eventArgs)
        {
            List<CataTreeNode> cataTreeNodes = new List<CataTreeNode>();
            // With no current material the tree is shown empty; Readonly and the commands still
            // follow CanUpdate.
            if (_cataStateSvc.Mat != null)
            {
                foreach (var nodecouple in _cataStateSvc.GetAllNodes(_cataStateSvc.Mat.Id))
                {
                    cataTreeNodes.Add(new CataTreeNode(nodecouple.Key, nodecouple.Value));
                }
            }
            View.Display(cataTreeNodes);
            View.Readonly = !_cataStateSvc.CanUpdate;
            SetCommandStatus();
        }

        [EventSubscription("RequireCatalogAuditModifyInfo", ThreadOption.UserInterface)]
        public void OnRequireCatalogAuditModifyInfo(
            object sender,
            MamEventArgs<CatalogAuditDataModifyInfo> eventArgs)
        {
            // The flag is shared by all subscribers: once any part reports a change it stays true,
            // and this view only adds its own IsModified.
            if (eventArgs.Data.CatalogueModified)
                return;
            eventArgs.Data.CatalogueModified = View.IsModified;
        }

        /// <summary>要求编目节点保存修改过的节点数据</summary>
        [EventSubscription("SaveModifiedCatalogData", ThreadOption.UserInterface)]
        public void OnSaveModifiedCatalogData(
            object sender,
            MamEventArgs<bool> eventArgs)
        {
            // The flag works as a running success result: once an earlier save has failed this one
            // is skipped, and otherwise the view's save result replaces it.
            if (!eventArgs.Data)
                return;
            eventArgs.Data = View.SaveAllModifiedNodes();
        }

        [EventSubscription("PlayerChangeInOutPoint", ThreadOption.UserInterface)]
        public void OnPlayerChangeInOutPoint(
            object sender,
            MamEventArgs<KeyValuePair<double, double>> eventArgs)
        {
            // Key is the new in point and Value the out point; with no node selected the values
            // are dropped.
            CataTreeNode node = View.SelectedCataNode;
            if (node != null)
            {
                node.InPoint = eventArgs.Data.Key;
                node.OutPoint = eventArgs.Data.Value;
            }
        }

        protected virtual void FireCatalogNodeChanged(CataTreeNode node)
        {
            if (CatalogNodeChanged != null)
                CatalogNodeChanged(this, new MamEventArgs<CataTreeNode>(node));
        }
        private void FireMediaTimeSpanChanged(double inpoint, double outpoint)
        {
            if (MediaTimeSpanChanged != null)
                MediaTimeSpanChanged(this,
                    new MamEventArgs<KeyValuePair<double, double>>(
                        new KeyValuePair<double, double>(inpoint, outpoint)
                    ));
        }

        private void GotoMediaPosition(double posi)
        {
            if (GotoStreamFrame != null)
                GotoStreamFrame(this,
                    new MamEventArgs<TimeCode>(new TimeCode(25, posi)));
        }
        private void FirePlayerMarkButtonVisibleChanged(PlayerPartMode playerMode)
        {
            if (PlayerMarkButtonVisibleChanged != null)
            {
                // The mode is stored in WorkItem.State under PlayerPartMode instead of in the
                // event args, which are null, and it is stored only when there is a subscriber.
                WorkItem.State["PlayerPartMode"] = playerMode;
                PlayerMarkButtonVisibleChanged(this, null);
            }
        }
        protected virtual void FireAfterCatalogNodeDeleted(int nodeId)
        {
            if (AfterCatalogNodeDeleted != null)
                AfterCatalogNodeDeleted(this, new MamEventArgs<int>(nodeId));
        }
        /// <summary>
        /// Both fields are set by ServiceDependency injection through the write-only properties
        /// above.
        /// </summary>
        private ICatalogStateService _cataStateSvc;
        private IPatternLocator _patternLocator;
    }
}
