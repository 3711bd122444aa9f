using Microsoft.Practices.CompositeUI;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 模块入口: 壳程序按工作站 (编目 / 审核) 调用。
	/// </summary>
	public static class CatalogueAuditModule
	{
		/// <summary>
		/// Creates the module's WorkItem under the shell's, with its ICatalogStateService, and
		/// shows the LayoutView in the shell workspace named workspaceName.
		/// </summary>
		public static WorkItem Start(WorkItem shellWorkItem, string workspaceName, bool enableUpdate, bool enableAudit)
		{
			WorkItem wi = shellWorkItem.WorkItems.AddNew<WorkItem>();
			wi.Services.Add<ICatalogStateService>(new CatalogStateService(enableUpdate, enableAudit, wi));
			shellWorkItem.Workspaces[workspaceName].Show(wi.SmartParts.AddNew<LayoutView>());
			return wi;
		}
	}
}
