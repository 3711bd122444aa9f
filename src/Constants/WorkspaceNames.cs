namespace MamClient2.CatalogueAuditPart.Constants
{
	/// <summary>
	/// Common WorkspaceNames.
	/// </summary>
	public class WorkspaceNames : Infrastructure.Interface.Constants.WorkspaceNames
	{
		/// <summary>
		/// Initializes a new instance of the WorkspaceNames class.
		/// </summary>
		public WorkspaceNames()
		{
		}
	}
}
