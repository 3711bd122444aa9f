/*
 * Keeps two sets of catalogue audit markers, one for read-only history and one for audit edits,
 * and shows one of them on a label container for one node at a time. Attach, the AuditMode setter
 * and SetHistoryMarkers each clear the container and call FillLabels, which fills it from the pack
 * for the current mode and passes that pack to the state listener. Before audit labels are
 * cleared, ReplaceDataWith copies them back into the audit pack, so edits made on screen survive a
 * change of mode or node. Label clicks count only in Audit mode, where they change the selection
 * and raise SelectChange or LabelDblClick.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mam.Entity;
using Mam.Server;
using Mam.EntityTransfer;
using MamClient2.Infrastructure.Interface;



using System.Collections;






namespace MamClient2.CatalogueAuditPart
{
    //管理编目标记工作区
    public class AuditCenter
    {
        public event EventHandler LabelDblClick;
        public event EventHandler SelectChange;
        /// <summary>
        /// History is the starting mode, so labels filled before any mode change come from the
        /// history pack.
        /// </summary>
        private CataAuditMode _auditMode = CataAuditMode.History;
        private IMaterialManager _matMgr;
        private IPatternLocator _patternLocator;
        /// <summary>
        /// Node whose labels the container shows now; it is the key used when the audit pack takes
        /// back or fills labels.
        /// </summary>
        private int _nodeId;
        private IMarkLabelContainer _labelContainer;

        //置需要由AuditCenter管理的Label的状态机。
        private IMarkLabelStateListener _stateListener;
        /// <summary>
        /// The history pack is only replaced through SetHistoryMarkers and is never read back from
        /// the labels, so it stays read-only.
        /// </summary>
        private CataAuditDataPackage _historyPack = new CataAuditDataPackage();
        /// <summary>
        /// The audit pack is read back from the labels before they are cleared, so it holds the
        /// user's edits.
        /// </summary>
        private CataAuditDataPackage _auditPack = new CataAuditDataPackage();

        public AuditCenter(IMaterialManager matMgr, IPatternLocator patternLocator)
        {
            _matMgr = matMgr;
            _patternLocator = patternLocator;
        }
        public void SetStateListener(IMarkLabelStateListener listener)
        {
            _stateListener = listener;
        }
        /// <summary>
        /// Forgets the attached container without clearing it, so any labels it still shows stay
        /// on screen; it is unhooked so its clicks no longer reach here.
        /// </summary>
        public void Reset()
        {
            if (_labelContainer != null)
            {
                _labelContainer.MarkLabelClick -= _labelContainer_MarkLabelClick;
                _labelContainer.MarkLabelDblClick -= _labelContainer_MarkLabelDblClick;
            }
            _nodeId = 0;
            _labelContainer = null;
            _historyPack.Markers = new List<MamAuditCataMarker>();
            _auditPack.Markers = new List<MamAuditCataMarker>();
        }
        public CataAuditMode AuditMode
        {
            get { return _auditMode; }
            set
            {
                // Setting the same mode again does nothing, so the labels are not cleared and
                // refilled.
                if (_auditMode != value)
                {
                    if (_labelContainer != null)
                    {
                        // AuditMode still returns the old mode here, so edits are saved only when
                        // leaving Audit mode, before the clear throws the labels away.
                        if (AuditMode == CataAuditMode.Audit)
                            _auditPack.ReplaceDataWith(_nodeId, _labelContainer);
                        _labelContainer.ClearAllMarkLabel();
                    }
                    _auditMode = value;
                    FillLabels();
                }
            }
        }

        public IEnumerable<MamAuditCataMarker> AuditPackMarkers
        {
            // Pulls the labels into the pack first, so callers get edits not yet saved; the setter
            // replaces the pack but does not redraw the labels.
            get
            {
                if (_labelContainer != null)
                    _auditPack.ReplaceDataWith(_nodeId, _labelContainer);
                return _auditPack.Markers;

            }
            set
            {
                _auditPack.Markers = value;

            }
        }

        public void Attach(int nodeId, IMarkLabelContainer labelContainer)
        {           
            if (_labelContainer != null)
            {
                // Saved under the old _nodeId, before it is overwritten below, so edits stay with
                // the node they were made on.
                if (AuditMode == CataAuditMode.Audit)
                    _auditPack.ReplaceDataWith(_nodeId, _labelContainer);
                _labelContainer.MarkLabelClick -= _labelContainer_MarkLabelClick;
                _labelContainer.MarkLabelDblClick -= _labelContainer_MarkLabelDblClick;
                _labelContainer.ClearAllMarkLabel();
            }
            _nodeId = nodeId;
            _labelContainer = labelContainer;
            // The new container is emptied before the handlers are hooked up and FillLabels runs,
            // so only this node's markers appear.
            _labelContainer.ClearAllMarkLabel();
            _labelContainer.MarkLabelClick += _labelContainer_MarkLabelClick;
            _labelContainer.MarkLabelDblClick += _labelContainer_MarkLabelDblClick;
            FillLabels();
        }
        public bool UserCanSetMessage
        {
            get
            {
                if (AuditMode != CataAuditMode.Audit)
                    return false;
                if (_labelContainer == null)
                    return false;
                // Returns true on the first selected label, so the result is true only when at
                // least one label is selected.
                foreach (var label in _labelContainer.SelectedMarkLabels)
                {
                    return true;
                }
                return false;
            }
        }
        public void SetMessageToSelectedMarkers(string msg)
        {
            foreach (var label in _labelContainer.SelectedMarkLabels)
            {
                // A null or empty message clears the Marked flag; any other text sets it.
                label.Marked = string.IsNullOrEmpty(msg) ? false : true;
                label.Msg = msg;
            }
        }
        private void FillLabels()
        {
            // Before any Attach, or after Reset, there is nowhere to draw, and the listener is not
            // told either.
            if (_labelContainer == null)
                return;
            switch (AuditMode)
            {
                case CataAuditMode.None:
                    if (_stateListener != null)
                        _stateListener.Clear();
                    
                    break;
                case CataAuditMode.History:
                    _historyPack.FillDataTo(_nodeId, _labelContainer);
                    if (_stateListener != null)
                        _stateListener.Display(_historyPack);
                    break;
                case CataAuditMode.Audit:
                    _auditPack.FillDataTo(_nodeId, _labelContainer);
                    if (_stateListener != null)
                        _stateListener.Display(_auditPack);
                    break;
                default:
                    break;
            }
        }
        private void _labelContainer_MarkLabelDblClick(IMarkLabel markLabel)
        {
            if (AuditMode == CataAuditMode.Audit)
            {
                if (LabelDblClick != null)
                    LabelDblClick(this, null);
            }
        }
        private void _labelContainer_MarkLabelClick(IMarkLabel markLabel)
        {
            if (AuditMode == CataAuditMode.Audit)
            {
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    // With Ctrl held the clicked label is toggled and other selections are kept;
                    // without Ctrl it becomes the only selected label.
                    markLabel.Selected = !markLabel.Selected;
                }
                else //只选中自己
                {
                    foreach (var label in _labelContainer.SelectedMarkLabels)
                        label.Selected = false;
                    markLabel.Selected = true;
                }
                // Raised after every Audit-mode click, even when the selection did not change.
                if (SelectChange != null)
                    SelectChange(this, null);
            }
        }        


        //设置编目标记信息，用于历史浏览查看========================
        public void SetHistoryMarkers(IEnumerable<MamAuditCataMarker> markers)
        {
            _historyPack.Markers = markers;
            //清空label，重选显示标记
            if (AuditMode == CataAuditMode.History && _labelContainer!=null)
            {
                _labelContainer.ClearAllMarkLabel();
                FillLabels();
            }
        }



    }
}
