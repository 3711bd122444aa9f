namespace MamClient2.CatalogueAuditPart.Constants
{
	/// <summary>
	/// Common StateNames.
	/// </summary>
	public class StateNames : Infrastructure.Interface.Constants.StateNames
	{
		/// <summary>
		/// Initializes a new instance of the StateNames class.
		/// </summary>
		public StateNames()
		{
		}
	}
}
