/*
 * Gives typed access to the module's strings and bitmaps. Each property passes its own name to S
 * or B through CallerMemberName, and that name is looked up in the shared ResourceManager. A
 * property name must therefore match a resource key exactly, case included. Strings come in the
 * current UI culture.
 */
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 模块的字符串与图像资源，来自 Resources.resx (嵌入为 MamClient2.CatalogueAuditPart.Resources.resources)。
	/// </summary>
	public class Resources
	{
		private static ResourceManager _resMgr;

		public static ResourceManager ResourceManager
		{
			get
			{
				// Created on first use and kept for later calls.
				if (_resMgr == null)
					_resMgr = new ResourceManager("MamClient2.CatalogueAuditPart.Resources", typeof(Resources).Assembly);
				return _resMgr;
			}
		}

		// The property name is the resource name.
		private static string S([CallerMemberName] string name = null)
		{
			// GetString gives null when no resource has this name, so a missing key yields null
			// rather than an exception.
			return ResourceManager.GetString(name);
		}

		private static Bitmap B([CallerMemberName] string name = null)
		{
			// The object is cast directly, so a resource of another type throws
			// InvalidCastException, while a missing one gives null.
			return (Bitmap)ResourceManager.GetObject(name);
		}

		/// <summary>
		/// For example, ApplyCatalog calls S("ApplyCatalog"); the lookup is repeated on every read.
		/// </summary>
		public static string ApplyCatalog => S();
		public static string AutoCaptureKeyFrame => S();
		public static string BatchCataImport => S();
		public static string BatchCataImportResult => S();
		public static string ByAmount => S();
		public static string ByInterval => S();
		public static string Cancel => S();
		public static string CaptureKeyFrame => S();
		public static string CataAudit => S();
		/// <summary>
		/// Underscores are part of the key, as in "CataAuditPass_PleaseInputMsg".
		/// </summary>
		public static string CataAuditPass_PleaseInputMsg => S();
		public static string CataAuditUnpass_PleaseInputMsg => S();
		public static string Catalog => S();
		public static string CatalogNode => S();
		public static string CreateNewCataNode => S();
		public static string CreateNewMark => S();
		public static string CreateNode => S();
		public static string DeleteKeyframe => S();
		public static string DeleteKeyFrameInfo => S();
		public static string DeleteNode => S();
		public static string Description => S();
		public static string Duration => S();
		public static string ErrMsg => S();
		public static string ImportLineX => S();
		public static string InPoint => S();
		public static string InputMarkMessage => S();
		public static string Line => S();
		public static string MatId => S();
		public static string MatName => S();
		public static string MediaPlayerCannotPlayThisFile_CaptureKeyframeFail => S();
		public static string NewNode => S();
		public static string NodeName => S();
		public static string OK => S();
		public static string OutPoint => S();
		public static string ParentNode => S();
		public static string Pass => S();
		public static string PickCatalogFile => S();
		public static string PleaseChooseNodeType => S();
		public static string PleaseInputNodeName => S();
		public static string ProgramLevel => S();
		public static string QuestionFinishCatalogueAndApply => S();
		public static string Rename => S();
		public static string ReturnTo => S();
		public static string SaveCatalog => S();
		public static string SceneLevel => S();
		public static string SequenceLevel => S();
		public static string ShotLevel => S();
		public static string Success => S();
		public static string TopLevelNode => S();
		public static string Unpass => S();

		/// <summary>
		/// Bitmap keys are lower case with underscores, like "page_white_put", and the property
		/// names follow them exactly.
		/// </summary>
		public static Bitmap accept => B();
		public static Bitmap connect => B();
		public static Bitmap cross => B();
		public static Bitmap disconnect => B();
		public static Bitmap disk => B();
		public static Bitmap exclamation => B();
		public static Bitmap page_white_put => B();
		public static Bitmap spellcheck => B();
	}
}
