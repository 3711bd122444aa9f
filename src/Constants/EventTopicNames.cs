namespace MamClient2.CatalogueAuditPart.Constants
{
	/// <summary>
	/// Common EventTopicNames.
	/// </summary>
	public class EventTopicNames : Infrastructure.Interface.Constants.EventTopicNames
	{
		/// <summary>
		/// Initializes a new instance of the EventTopicNames class.
		/// </summary>
		public EventTopicNames()
		{
		}
	}
}
