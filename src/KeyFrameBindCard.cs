using System.Drawing;

using Mam;
using Mam.Entity;
using Mam.EntityTransfer;

namespace MamClient2.CatalogueAuditPart
{
	public class KeyFrameBindCard
	{
		private MamKeyFrame _keyFrame;

		private string _name;
		private double _posi;

		public KeyFrameBindCard(MamKeyFrame keyFrame)
		{
			_keyFrame = keyFrame;

			_name = _keyFrame.Name;
			_posi = _keyFrame.Position;
		}

		public MamKeyFrame KeyFrame { get { return _keyFrame; } }

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Position
		{
			get
			{
				// Uses the position copied at construction, so later changes to the key frame's
				// Position are not shown.
				return new TimeCode(25, _posi).ToString();
			}
		}

		public Image Clip
		{
			get
			{
				return _keyFrame.Image;
			}
		}

		public bool IsModified
		{
			get
			{
				// Only name edits count as a modification.
				return _name != _keyFrame.Name;
			}
		}

		public void Save(ICatalogStateService svc)
		{
			// The name is written into the key frame before the update call. If that call throws,
			// the old name is put back, so IsModified still reads true.
			string name = _keyFrame.Name;
			_keyFrame.Name = _name;

			try
			{
				svc.UpdateKeyFrame(_keyFrame);
			}
			catch
			{
				_keyFrame.Name = name;
				throw;
			}
		}
	}
}
