/*
 * Names the catalogue audit commands and the key frame commands as string constants, each equal to
 * its own field name, added to the shared command names this class inherits.
 */
namespace MamClient2.CatalogueAuditPart.Constants
{
	/// <summary>
	/// Common CommandNames.
	/// </summary>
	public class CommandNames : Infrastructure.Interface.Constants.CommandNames
	{
		public const string SetCataAuditMarkerMsg = "SetCataAuditMarkerMsg";
		public const string CataAuditPass = "CataAuditPass";
		public const string CataAuditUnpass = "CataAuditUnpass";

		public const string CaptureKeyFrame = "CaptureKeyFrame";
		public const string AutoCaptureKeyFrame = "AutoCaptureKeyFrame";
		public const string DeleteKeyFrame = "DeleteKeyFrame";
		public const string RenameKeyFrame = "RenameKeyFrame";
	}
}
