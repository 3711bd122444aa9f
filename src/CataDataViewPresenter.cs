/*
 * Drives the catalog-audit editing view and keeps the per-material catalogue and audit state.
 * CataDataViewPresenter reacts to event-broker events on the UI thread: it clears its view, shows
 * a node, collects the modified flag, saves, or drops a deleted node, and passes saves to the
 * shared ICatalogStateService. CatalogStateService holds the current material and works out
 * whether the user may update or audit it. When the material changes it ends the old server
 * operation and starts a new one, and it forwards node and key-frame calls to the catalog manager.
 * Call SetMaterial before SubmitCatalogue, Pass or Unpass, because they read _mat.Id.
 */
using System;
using System.Collections.Generic;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI;
using Mam.Entity;
using Mam.Server;
using Mam;
using Mam.EntityTransfer;

namespace MamClient2.CatalogueAuditPart
{
	public class CataDataViewPresenter : Presenter<ICataDataView>
	{
		/// <summary>
		/// These fields are filled through the ServiceDependency setters below and stay null until
		/// injection, so every method that uses them needs the container to have run first.
		/// </summary>
		private ICatalogStateService _cataStateSvc;
		private IPatternLocator _patternLocator;
		private IEntityManager _entityMgr;
		private IMessageBoxService _msgBoxSvc;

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

		[ServiceDependency]
		public IClientEntrance ClientEntrance
		{
			// Only the entity manager is kept, and ServerHandle is read at once, so a null
			// entrance or handle throws here.
			set { _entityMgr = value.ServerHandle.EntityManager; }
		}

		[ServiceDependency]
		public IMessageBoxService MsgBoxSvc
		{
			get { return _msgBoxSvc; }
			set { _msgBoxSvc = value; }
		}


		public override void OnViewReady()
		{
			base.OnViewReady();
		}

		public void OnCloseView()
		{
			 base.CloseView();
		}

		public IEntityLayout GetEntityLayout ( object data )
		{
			// The layout is looked up by the full name of the runtime type of data, so null data
			// throws and a derived type gets its own layout.
			return _entityMgr.GetDefaultEntityLayout ( data.GetType ().FullName );
		}

		public void  SaveNodeData ( int nodeId, object nodeData )
		{
			_cataStateSvc.UpdateNodeEntityData ( nodeId, nodeData );
		}

		[EventSubscription("CatalogOrAuditMaterialChanged", ThreadOption.UserInterface)]
		public void OnCatalogOrAuditMaterialChanged(object sender, EventArgs eventArgs)
		{
			if (IsViewReady)
			{
				View.Clear();
			}
		}

		[EventSubscription("CatalogNodeChanged", ThreadOption.UserInterface)]
		public void OnCatalogNodeChanged(object sender, MamEventArgs<CataTreeNode> eventArgs)
		{
			if (IsViewReady)
			{
				IMarkLabelContainer newEditCtl = View.Display(eventArgs.Data);
				// Readonly is set after Display so that the node just shown follows the state
				// service's current permission, and CanUpdate false gives a read-only view.
				View.Readonly = false==_cataStateSvc.CanUpdate;
				// Display can return null, and only a non-null editor is attached to the audit
				// center under the node's id.
				if (null!=newEditCtl)
				{
					_cataStateSvc.AuditCenter.Attach(eventArgs.Data.Id, newEditCtl);
				}
			}
		}

		[EventSubscription("RequireCatalogAuditModifyInfo", ThreadOption.UserInterface)]
		public void OnRequireCatalogAuditModifyInfo(object sender, MamEventArgs<CatalogAuditDataModifyInfo> eventArgs)
		{
			// A true flag is never reset here, and the view is only asked while no subscriber has
			// reported a change, so several handlers combine like a logical OR.
			if (false==eventArgs.Data.CatalogueModified)
			{
				eventArgs.Data.CatalogueModified = View.IsModified;
			}
		}

		[EventSubscription("SaveModifiedCatalogData", ThreadOption.UserInterface)]
		public void OnSaveModifiedCatalogData ( object sender, MamEventArgs<bool> eventArgs )
		{
			// The bool is both input and output: false skips saving and stays false, while true is
			// replaced by the view's save result.
			if ( false==eventArgs.Data )
			{
				return;
			}
			eventArgs.Data = View.SaveAllModifiedNodes ();
		}

		[EventSubscription("AfterCatalogNodeDeleted", ThreadOption.UserInterface)]
		public void OnAfterCatalogNodeDeleted(object sender, MamEventArgs<int> eventArgs)
		{
			// This handler does not check IsViewReady, unlike the other event handlers.
			View.DeleteNode(eventArgs.Data);
		}
	}
	
	public class CatalogStateService : ICatalogStateService
	{
		/// <summary>
		/// These switches come from the constructor and cap _canUpdate and _canAudit, which
		/// SetMaterial works out again for each material.
		/// </summary>
		private bool _enableUpdate;		
		private bool _enableAudit;

		private IMaterialManager _matMgr;
		private IUserManager _userMgr;
		private ICatalogManager _cataMgr;
		private IAuditManager _auditMgr;
		private IPatternLocator _patternLocator;

		private Material _mat;
		private bool _canUpdate;
		private bool _canAudit;
		private AuditCenter _auditCenter;


		/// <summary>
		/// All four managers come from the IClientEntrance service of workItem, so that service
		/// must already be registered. The audit center switches to Audit mode only when auditing
		/// is enabled.
		/// </summary>
		public CatalogStateService(bool enableUpdate, bool enableAudit, WorkItem workItem)
		{
			_enableUpdate = enableUpdate;
			_enableAudit = enableAudit;

			_matMgr = workItem.Services.Get<IClientEntrance>().ServerHandle.MaterialManager;
			_userMgr = workItem.Services.Get<IClientEntrance>().ServerHandle.UserManager;
			_cataMgr = workItem.Services.Get<IClientEntrance>().ServerHandle.CatalogManager;
			_auditMgr = workItem.Services.Get<IClientEntrance>().ServerHandle.AuditManager;
			_patternLocator = workItem.Services.Get<IPatternLocator>();

			_auditCenter = new AuditCenter(_matMgr, _patternLocator);
			if (_enableAudit)
			{
				_auditCenter.AuditMode = CataAuditMode.Audit;
			}
		}

		private bool GetIfCurrentUserCanUpdate(Material mat)
		{
			if (null == mat)
			{
				return false;
			}

			if(false==_enableUpdate)
			{
				return false;
			}

			// In the catalog and edit states, updating needs only the folder Update right.
			if (mat.State == MaterialState.CatalogIng
				||
				mat.State == MaterialState.EditIng)
			{
				return _userMgr.Has(mat.FolderId, UserRights.Update);
			}

			// In these two audit states the folder Update right is not consulted. Editing is
			// allowed when any workflow node waiting in the current state lets the auditor update
			// and the user holds the folder Audit right. A missing pattern gives false.
			if (mat.State == MaterialState.AddPropAuditIng
				||
				mat.State == MaterialState.EditPropAuditIng)
			{
				// 检查协作编目权限
				MamPattern pattern = _patternLocator.GetPattern(mat.PatternId);
				if (null != pattern)
				{
					foreach (IActionNode node in pattern.Workflow.Nodes)
					{
						if (node.WaitState == mat.State
							&&
							node.AuditExt != null
							&&
							node.AuditExt.AuditorCanUpdate)
						{
							return _userMgr.Has(mat.FolderId, UserRights.Audit);
						}
					}
				}
			}

			return false;
		}

		private bool GetIfCurrentUserCanAudit(Material mat)
		{
			if (null == mat)
			{
				return false;
			}

			if (false == _enableAudit)
			{
				return false;
			}

			// Auditing is only possible in the two property-audit states, and it also needs the
			// folder Audit right.
			if (mat.State == MaterialState.AddPropAuditIng
				||
				mat.State == MaterialState.EditPropAuditIng)
			{
				return _userMgr.Has(mat.FolderId, UserRights.Audit);
			}

			return false;
		}

		private void FinishOperation()
		{
			// Audit comes before update here, as in StartOperation. This relies on both flags
			// being false whenever _mat is null, which is true at start-up, after
			// SetMaterial(null), and after Pass or Unpass.
			if (_canAudit)
			{
				_auditMgr.CancelCatalogAudit(_mat.Id);
			}
			else if(_canUpdate)
			{
                // Leaving a material mid-catalogue closes the catalog as Failed, while
                // SubmitCatalogue uses Finished.
                _cataMgr.FinishCatalog(_mat.Id, WorkState.Failed);
			}
		}

		private void StartOperation()
		{
			if(_canAudit)
			{
				_auditMgr.StartCatalogAudit(_mat.Id);
			}
			else if(_canUpdate)
			{
				_cataMgr.StartCatalog(_mat.Id);
			}
		}

		#region ICatalogStateService 成员

		public bool EnableUpdate
		{
			get { return _enableUpdate; }
		}

		public bool EnableAudit
		{
			get { return _enableAudit; }
		}

		public void SetMaterial(Material mat)
		{
			// The previous material's operation is closed before _mat is replaced, because
			// FinishOperation reads the old _mat.Id.
			FinishOperation();

			if (null != mat)
			{
				// The material is reloaded from the server instead of using the caller's object,
				// so the rights are checked against its current State and FolderId.
				_mat = _matMgr.GetMaterial(mat.Id);
			}
			else
			{
				_mat = null;
			}
			_canUpdate = GetIfCurrentUserCanUpdate(_mat);
			_canAudit = GetIfCurrentUserCanAudit(_mat);
			try
			{
				StartOperation();
			}
			catch (System.InvalidOperationException)
			{
				_canUpdate = false;
				_canAudit = false;

				if (null != mat)
				{
					_mat = _matMgr.GetMaterial(mat.Id);
				}
			}

			// The audit center is reset on every change, including a null material and a refused
			// start.
			_auditCenter.Reset();
		}

		public Material Mat
		{
			get { return _mat; }
		}

		public bool CanUpdate
		{
			get { return _canUpdate; }
		}

		public bool CanAudit
		{
			get { return _canAudit; }
		}

		public void SubmitCatalogue()
		{
			// A null _mat throws here. Only _canUpdate is cleared afterwards, and _canAudit keeps
			// its value.
			_cataMgr.FinishCatalog(_mat.Id, WorkState.Finished);
			_mat = _matMgr.GetMaterial(_mat.Id);
			_canUpdate = false;
		}

		public AuditCenter AuditCenter
		{
			get { return _auditCenter; }
		}

		public void Pass(string msg)
		{
			// The markers collected by the audit center go with the result. Both rights are then
			// cleared so that the next SetMaterial neither cancels nor fails the completed work.
			_auditMgr.CatalogAuditPass(_mat.Id, msg, _auditCenter.AuditPackMarkers);
			_mat = _matMgr.GetMaterial(_mat.Id);
			_canAudit = false;
            _canUpdate = false;
		}

		public void Unpass(string msg, ActionNodeType nodeType)
		{
			_auditMgr.CatalogAuditUnpass(_mat.Id, msg, nodeType, _auditCenter.AuditPackMarkers);

			_mat = _matMgr.GetMaterial(_mat.Id);
			_canAudit = false;
            _canUpdate = false;
		}

		//将_cataMgr.UpdateNodeEntityData()封装，
		//_cataMgr在client中将作为私有变量，不被其他类型所知道
		public void UpdateNodeEntityData(int nodeId,object nodeData)
		{
			_cataMgr.UpdateNodeEntityData(nodeId,nodeData);
		}

		public void UpdateNode(MamCatalogNode node)
		{
			_cataMgr.UpdateNode(node);
		}

		public ICollection < KeyValuePair < MamCatalogNode, object > >   GetAllNodes ( int matId )
		{
			return _cataMgr.GetAllNodes ( matId );
		}

		public KeyValuePair < MamCatalogNode, object > AddNode ( MamCatalogNode node )
		{
			return _cataMgr.AddNode(node);
		}
		/// <summary>
		/// 根据nodeid删除摸一节点
		/// </summary>
		/// <returns>返回所删除的结点的父节点的ID</returns>
		public int DelNode ( int nodeId )
		{
			return _cataMgr.DelNode ( nodeId );
		}
		/// <summary>
        /// 添加一个关键帧
        /// </summary>
        public MamKeyFrame AddKeyFrame(int matId,int nodeId,double posi,String name,System.Drawing.Image img)
		{
			// The caller gets the key frame returned by the catalog manager, not this local
			// object.
			MamKeyFrame keyFrame = new MamKeyFrame();
			keyFrame.MatId = matId;
			keyFrame.CataNodeId = nodeId;
			keyFrame.Position = posi;
			keyFrame.Name = name;
			keyFrame.Image = img;
			return _cataMgr.AddKeyFrame(keyFrame);
		}
		/// <summary>
        /// 得到结点的所有关键帧
        /// </summary>
        public ICollection<MamKeyFrame> GetNodeKeyFrames(int cataNodeId)
		{
			return _cataMgr.GetNodeKeyFrames(cataNodeId);	
		}

		public bool DelKeyFrame(int keyFrameId)
		{
			return _cataMgr.DelKeyFrame(keyFrameId);
		}

		public void UpdateKeyFrame(MamKeyFrame keyFrame)
		{
			_cataMgr.UpdateKeyFrame(keyFrame);
		}
		#endregion		
	}
}
