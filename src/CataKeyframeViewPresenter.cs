/*
 * Runs the keyframe panel of the cataloguing pane. It tracks the selected catalogue node and the
 * material's stream address, grabs frames from that address with FrameGrabber, stores them through
 * the catalog state service and shows them as cards in the view. Work-item events drive the state.
 * A material change resets the address, the node and the per-node card cache. A node change
 * stashes the outgoing node's cards in _nodeCards and shows the new node's cards, taken from the
 * cache or loaded from the service. Command handlers capture, rename and delete frames, and
 * SetCommandStatus re-evaluates which commands are enabled after each change.
 */
using System;
using System.Collections.Generic;

using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.Utility;
using Microsoft.Practices.CompositeUI.EventBroker;

using Mam.Entity;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace MamClient2.CatalogueAuditPart
{
    /// <summary>
    /// 编目面板关键帧部分的 presenter.
    /// </summary>
    public class CataKeyframeViewPresenter
        : MamClient2.Infrastructure.Interface.Presenter<ICataKeyframeView>
    {
        /// <summary>
        /// 请求将播放器跳转到某帧上。
        /// <remarks>
        /// (消息格式)：<see cref="MamEventArgs{T}"/> 泛型参数的类型为 <see cref="Mam.TimeCode"/>, 
        /// TimeCode 的 Frame 属性值为要跳转到的帧（帧率由消息的接受者自行指定）。
        /// </remarks>
        /// </summary>
        [EventPublication("GoToStreamFrame", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<Mam.TimeCode>> GotoStreamFrame;

        /// <summary>
        /// 请求得到播放器当前位置。
        /// </summary>
        [EventPublication("QueryCurrentMediaPosition", PublicationScope.WorkItem)]
        public event EventHandler<EventArgs> QueryCurrentMediaPosition;

        /// <summary>
        /// These write-only properties are how CompositeUI injects the services, so the backing
        /// fields stay null until injection has run.
        /// </summary>
        [ServiceDependency]
        public ICatalogStateService CataStateService
        {
            set
            {
                this._cataStateSvc = value;
            }
        }
        [ServiceDependency]
        public MamClient2.Infrastructure.Interface.IClientEntrance ClientEntrance
        {
            set
            {
                // Only the material manager is kept from the entrance, so ServerHandle is read
                // once, at injection time.
                this._matMgr = value.ServerHandle.MaterialManager;
            }
        }
        [ServiceDependency]
        public MamClient2.Infrastructure.Interface.IProcessReporterService ProcReportSvc
        {
            set
            {
                this._procReportSvc = value;
            }
        }
        [ServiceDependency]
        public IMessageBoxService MsgBoxSvc
        {
            set
            {
                this._msgBoxSvc = value;
            }
        }

        #region private member
        private ICatalogStateService _cataStateSvc = null;
        private Mam.Server.IMaterialManager _matMgr = null;
        private MamClient2.Infrastructure.Interface.IProcessReporterService _procReportSvc = null;
        private IMessageBoxService _msgBoxSvc = null;
        /// <summary>
        /// The Url getter caches its result here. Null means the address has not been looked up
        /// yet, and an empty string means the lookup found nothing, so the server is not asked
        /// again until a material change resets this to null.
        /// </summary>
        private string _url = null;
        /// <summary>
        /// 编目或审查目录节点选择了
        /// </summary>
        private CataTreeNode _cataNode = null;
        /// <summary>
        /// 编目或审查目录节点对应的关键帧绑定卡
        /// </summary>
        private Dictionary<int, IEnumerable<KeyFrameBindCard>> _nodeCards = new Dictionary<int, IEnumerable<KeyFrameBindCard>>();

        #endregion
        #region MamClient2.Infrastructure.Interface.Presenter<>

        /// <summary>
        /// 视图就绪后设置命令状态。
        /// </summary>
        public override void OnViewReady()
        {
            base.OnViewReady();
            // SetCommandStatus reads View.SelectedCards, so it can only run once the view exists.
            SetCommandStatus();
        }
        #endregion

        #region for ICataKeyframeView 视图界面

        public void OnCloseView()
        {
            CloseView();
        }
        public void SaveCard(KeyFrameBindCard card)
        {
            card.Save(_cataStateSvc);
        }
        /// <summary>
        /// 卡片被选中(一个或多个)
        /// </summary>
        public void SelectedCardsChanged()
        {
            // While a reported process is running, selection changes are ignored entirely,
            // including the command refresh. DeleteKeyFrameCmd therefore calls SetCommandStatus
            // itself when its loop ends.
            if (this._procReportSvc.InProcessing)
            {
                return;
            }

            IList<KeyFrameBindCard> selCards = View.SelectedCards;
            // Only a single selected card moves the player. With several cards selected, or none,
            // the player stays where it is.
            if (selCards.Count == 1)
            {
                this.GotoMediaPosition(selCards[0].KeyFrame.Position);
            }
            this.SetCommandStatus();
        }
        private void SetCommandStatus()
        {
            // Capture and auto capture share one condition. Rename and delete also need at least
            // one selected card. CanCapture reads Url, which may call the server the first time.
            bool canCapture = CanCapture();
            IList<KeyFrameBindCard> selCards = View.SelectedCards;

            WorkItem.Commands["CaptureKeyFrame"].Status = (canCapture) ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["AutoCaptureKeyFrame"].Status = WorkItem.Commands["CaptureKeyFrame"].Status;
            WorkItem.Commands["RenameKeyFrame"].Status = (canCapture && selCards.Count > 0) ? CommandStatus.Enabled : CommandStatus.Disabled;
            WorkItem.Commands["DeleteKeyFrame"].Status = (canCapture && selCards.Count > 0) ? CommandStatus.Enabled : CommandStatus.Disabled;
        }

        #endregion
        #region Cmds

        /// <summary>
        /// The default amount of int.MaxValue leaves interval mode bounded by OutPoint alone.
        /// </summary>
        private void CaptureInterval(double step, int amount = int.MaxValue)
        {
            // Frames are grabbed at InPoint, InPoint+step and so on while below OutPoint, at most
            // amount of them. For example 0 to 100 with step 25 gives 0, 25, 50 and 75. Each
            // position is computed from its index, so rounding does not add up over the steps.
            for (int i = 0; i < amount && _cataNode.InPoint + i * step < _cataNode.OutPoint; i++)
            {
                this.CaptureClipAt(_cataNode.InPoint + i * step);
            }
        }
        private void CaptureAmount(int amount)
        {
            // With InPoint 0, OutPoint 100 and amount 4 the step is 25, giving four frames. A zero
            // or negative span gives step 0 or less, and then nothing is captured. The amount is
            // passed on too, since amount steps of a rounded step can end just below OutPoint.
            double step = (_cataNode.OutPoint - _cataNode.InPoint) / amount;
            if (step > 0.0)
            {
                CaptureInterval(step, amount);
            }
        }
        /// <summary>
        /// 采集关键帧的条件:
        /// 1. 编目素材对象存在
        /// 2. 时长大于 0
        /// 3. 类型是视频素材
        /// 4. 允许修改，已选择目录节点，且素材地址可用
        /// </summary>
        /// <returns></returns>
        private bool CanCapture()
        {
            // The conditions short-circuit in order. The null check on Mat guards the later Mat
            // reads, and Url, which may query the server, is evaluated last.
            return (this._cataStateSvc.Mat != null)
                && (this._cataStateSvc.Mat.MediaLen > 0)
                && (_cataStateSvc.Mat.Type == Mam.MaterialType.Video)
                && (this._cataStateSvc.CanUpdate)
                && (this._cataNode != null)
                && (!string.IsNullOrEmpty(this.Url))
                ;
        }
        private void CaptureClipAt(double posi)
        {
            // Any failure in grabbing the bitmap or storing the frame propagates to the command
            // handlers, which catch it and show an error.
            System.Drawing.Bitmap bitmap = Jillzhang.VideoCapture.FrameGrabber.GetFrameFromVideo(this.Url, posi);

            // The frame is added to the node with an empty name, at the same position value that
            // was passed to the grabber.
            MamKeyFrame frame = this._cataStateSvc.AddKeyFrame(this._cataNode.CataNode.MatId, this._cataNode.Id, posi, "", bitmap);
            View.Add(new KeyFrameBindCard(frame));
        }
        /// <summary>
        /// 截取播放器当前位置的关键帧
        /// </summary>
        [CommandHandler("CaptureKeyFrame")]
        public void CaptureKeyFrameCmd(object sender, EventArgs args)
        {
            // The position is asked for by event before the try block. If nothing subscribes, or
            // the subscriber leaves the data unset, the position is 0.0.
            double posi = GetCurrentMediaPosition();
            try
            {
                CaptureClipAt(posi);
            }
            catch (Exception ex)
            {
                ex.GetHashCode();
                // A single capture shows the exception message followed by the resource text.
                this._msgBoxSvc.ShowError(ex.Message + "\n" + Resources.MediaPlayerCannotPlayThisFile_CaptureKeyframeFail);
            }
        }
        [CommandHandler("AutoCaptureKeyFrame")]
        public void AutoCaptureKeyFrameCmd(object sender, EventArgs args)
        {
            // The dialog gets the node's span as a TimeCode at 25 frames per second. _cataNode is
            // non-null here only because the command is enabled solely when CanCapture holds.
            Mam.TimeCode dura = new Mam.TimeCode(25, this._cataNode.OutPoint - this._cataNode.InPoint);
            CaptureOptionForm dlg = new CaptureOptionForm(dura);
            // When the dialog is cancelled, nothing is captured and the cursor is left unchanged.
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            // Frames are added one by one. An exception stops the batch, but the frames already
            // captured stay in both the store and the view.
            try
            {
                switch (dlg.OptionChoice)
                {
                    case CaptureOption.Amount:
                        CaptureAmount(dlg.OptionValue);
                        break;
                    case CaptureOption.Interval:
                        // In interval mode the dialog value is the step between frames, and no
                        // count limit is passed.
                        CaptureInterval(dlg.OptionValue);
                        break;
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                ex.GetHashCode();
                // A failed batch shows only the resource text, without the exception message.
                this._msgBoxSvc.ShowError(Resources.MediaPlayerCannotPlayThisFile_CaptureKeyframeFail);
            }

            Cursor.Current = Cursors.Default;
        }

        [EventSubscription("CatalogOrAuditMaterialChanged", ThreadOption.UserInterface)]
        public void OnCatalogOrAuditMaterialChanged(Object sender, EventArgs eventArgs)
        {
            // Clearing _url makes the next Url read look up the new material's address. The cached
            // cards are dropped because they belong to the old material's nodes.
            _url = null;
            _cataNode = null;
            _nodeCards.Clear();
            // The event can arrive before the view is loaded. The state is still reset, so the
            // view starts from the right state when it appears.
            if (true == this.IsViewReady)
            {
                View.Clear();
                SetCommandStatus();
            }
        }
        /// <summary>
        /// 重命名关键帧：开始编辑名称。
        /// </summary>
        [CommandHandler("RenameKeyFrame")]
        public void RenameKeyFrameCmd(object sender, EventArgs args)
        {
            View.BeginNameEdit();
        }
        /// <summary>
        /// 删除选中的关键帧。
        /// </summary>
        [CommandHandler("DeleteKeyFrame")]
        public void DeleteKeyFrameCmd(object sender, EventArgs args)
        {
            Cursor.Current = Cursors.WaitCursor;
            IList<KeyFrameBindCard> cards = View.SelectedCards;
            // The reporter is sized to the number of selected cards, and the using block closes it
            // whether the loop ends, breaks or throws.
            using (MamClient2.Infrastructure.Interface.IProcessReporter reporter = _procReportSvc.CreateReporter(Resources.DeleteKeyframe, cards.Count))
            {
                foreach (KeyFrameBindCard card in cards)
                {
                    reporter.Next(string.Format(Resources.DeleteKeyFrameInfo, card.Position));
                    // Cancellation is checked after Next has announced a card, so that card is not
                    // deleted. Cards handled earlier in the loop stay deleted.
                    if (reporter.IsPendingCancel)
                    {
                        break;
                    }

                    // The frame is removed from the store first. If that call throws, the card
                    // stays in the view.
                    this._cataStateSvc.DelKeyFrame(card.KeyFrame.Id); //从数据库中删除
                    View.Remove(card.KeyFrame.Id);  //从界面中删除
                }
            }
            Cursor.Current = Cursors.Default;
            // Commands are re-evaluated here because fewer cards, or none, may now be selected.
            SetCommandStatus();
        }
        /// <summary>
        /// Refresh keyframes of selected node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        [EventSubscription("CatalogNodeChanged", ThreadOption.UserInterface)]
        public void OnCatalogNodeChanged(Object sender, MamEventArgs<CataTreeNode> eventArgs)
        {
            Cursor.Current = Cursors.WaitCursor;

            // The outgoing node's cards, including unsaved edits and new captures, are stored
            // under its id. For example, after capturing two frames on node 3 and switching to
            // node 5, _nodeCards[3] holds those cards, and returning to node 3 shows them without
            // a reload.
            if (_cataNode != null && IsViewReady)
            {
                _nodeCards[_cataNode.Id] = View.AllCards;
            }

            // The event data may be null when no node is selected.
            _cataNode = eventArgs.Data;

            if (IsViewReady)
            {
                if (_cataNode == null)
                {
                    // Shows no cards; Clear would also drop the cards of the nodes left, which are
                    // kept until the material changes and saved with the others.
                    View.Display(new List<KeyFrameBindCard>());
                }
                else
                {
                    IEnumerable<KeyFrameBindCard> newKeyFrameCards;
                    // Only nodes not visited since the last material change are loaded from the
                    // state service.
                    if (!_nodeCards.TryGetValue(_cataNode.Id, out newKeyFrameCards))
                    {
                        newKeyFrameCards = new List<KeyFrameBindCard>();
                        foreach (MamKeyFrame frame in _cataStateSvc.GetNodeKeyFrames(this._cataNode.Id))
                        {
                            ((IList<KeyFrameBindCard>)newKeyFrameCards).Add(new KeyFrameBindCard(frame));
                        }
                    }
                    View.Display(newKeyFrameCards);
                }
                // Read-only mode follows CanUpdate again on every node change.
                View.Readonly = !_cataStateSvc.CanUpdate;
                SetCommandStatus();
            }

            Cursor.Current = Cursors.Default;
        }


        [EventSubscription("RequireCatalogAuditModifyInfo", ThreadOption.UserInterface)]
        public void OnRequireCatalogAuditModifyInfo(Object sender, MamEventArgs<CatalogAuditDataModifyInfo> eventArgs)
        {
            if (true == this.IsViewReady)
            {
                // If another subscriber has already reported a modification, the flag stays true.
                // Otherwise this view's state is reported, so the flag ends up set if any part is
                // modified.
                if (eventArgs.Data.CatalogueModified)
                {
                    return;
                }
                eventArgs.Data.CatalogueModified = View.IsModified;
            }
        }

        [EventSubscription("SaveModifiedCatalogData", ThreadOption.UserInterface)]
        public void OnSaveModifiedCatalogData(Object sender, MamEventArgs<bool> eventArgs)
        {
            if (true == this.IsViewReady)
            {
                // A false value stops this save step. Otherwise the view's save result replaces
                // the value.
                if (!eventArgs.Data)
                {
                    return;
                }
                eventArgs.Data = View.SaveAllModifiedNodes();
            }
        }

        #endregion
        #region utility methods

        /// <summary>
        /// 当前视图缓存的视音频素材url地址(没有则无法采集关键帧)
        /// </summary>
        public string Url
        {
            get
            {
                System.Diagnostics.Debug.Assert(_cataStateSvc != null);
                // Lookup order is the stream URL key, then its value, then the material's source
                // file if that file exists, and an empty string otherwise. With no material loaded
                // the getter returns null and asks nothing.
                if (this._url == null && _cataStateSvc.Mat != null)
                {
                    KeyValuePair<string, string> url = this._matMgr.GetMaterialStreamUrl(this._cataStateSvc.Mat.Id);
                    if (!string.IsNullOrEmpty(url.Key))
                    {
                        this._url = url.Key;
                    }
                    else if (!string.IsNullOrEmpty(url.Value))
                    {
                        this._url = url.Value;
                    }
                    else if (System.IO.File.Exists(this._cataStateSvc.Mat.SourceFile))
                    {
                        this._url  = this._cataStateSvc.Mat.SourceFile;
                    }
                    else
                    {
                        // The empty string records a failed lookup. CanCapture treats it as no
                        // address.
                        this._url = "";
                    }
                }
                return this._url;
            }
        }

        private double GetCurrentMediaPosition()
        {
            // The event is declared with EventArgs, but the subscriber receives this
            // MamEventArgs<double> and writes the position into its Data.
            MamEventArgs<double> eventArgs = new MamEventArgs<double>(0.0);
            EventHandler<EventArgs> handler = this.QueryCurrentMediaPosition;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
            return eventArgs.Data;
        }
        /// <summary>
        /// 显示当前选择的关键帧在播放器中对应的画面
        /// </summary>
        /// <param name="posi"></param>
        private void GotoMediaPosition(double posi)
        {
            EventHandler<MamEventArgs<Mam.TimeCode>> handler = this.GotoStreamFrame;
            if (handler != null)
            {
                // The same rate of 25 is used for the node duration in AutoCaptureKeyFrameCmd.
                handler(this, new MamEventArgs<Mam.TimeCode>(new Mam.TimeCode(25, posi)));
            }
        }
        #endregion
    }//public class CataKeyframeViewPresenter
}//namespace MamClient2.CatalogueAuditPart
