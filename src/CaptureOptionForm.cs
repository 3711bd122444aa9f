/*
 * Asks how key frames are to be captured automatically, showing the given duration. Two check
 * edits drawn as radios choose between a frame count and a seconds interval, and a spinner holds
 * the value. The caller reads OptionChoice and OptionValue after OK.
 */
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 自动截取关键帧的选项: a number of frames spread over the node's span, or one frame every
	/// so many seconds. The value is a whole number of at least 1.
	/// </summary>
	public class CaptureOptionForm : XtraForm
	{
		private LabelControl labelDura;
		private CheckEdit checkAmount;
		private CheckEdit checkInterval;
		private NumericUpDown numValue;
		private SimpleButton buttonOK;
		private SimpleButton buttonCancel;

		public CaptureOptionForm(Mam.TimeCode dura)
		{
			labelDura = new LabelControl();
			labelDura.Name = "labelDura";
			labelDura.AutoSize = true;
			labelDura.Location = new System.Drawing.Point(12, 12);
			labelDura.Text = Resources.Duration + " " + dura.ToString();

			// Both radios share RadioGroupIndex 0, so checking one clears the other; Amount starts
			// checked.
			checkAmount = NewRadio("checkAmount", Resources.ByAmount, 36);
			checkAmount.Checked = true;
			checkInterval = NewRadio("checkInterval", Resources.ByInterval, 60);

			numValue = new NumericUpDown();
			numValue.Name = "numValue";
			numValue.Location = new System.Drawing.Point(200, 46);
			numValue.Size = new System.Drawing.Size(80, 21);
			// Whole numbers from 1 to 100000, starting at 4: four frames, or one frame every 4
			// seconds when Interval is picked.
			numValue.DecimalPlaces = 0;
			numValue.Minimum = 1;
			numValue.Maximum = 100000;
			numValue.Value = 4;

			buttonOK = new SimpleButton();
			buttonOK.Name = "buttonOK";
			buttonOK.Text = Resources.OK;
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new System.Drawing.Point(124, 92);
			buttonOK.Size = new System.Drawing.Size(75, 25);

			buttonCancel = new SimpleButton();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = Resources.Cancel;
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(205, 92);
			buttonCancel.Size = new System.Drawing.Size(75, 25);

			Controls.AddRange(new Control[] { labelDura, checkAmount, checkInterval, numValue, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new System.Drawing.Size(292, 127);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterScreen;
			Name = "CaptureOptionForm";
			Text = Resources.AutoCaptureKeyFrame;
		}

		/// <summary>
		/// Amount sits at y 36 and Interval at y 60, left of the spinner at x 200.
		/// </summary>
		private static CheckEdit NewRadio(string name, string caption, int y)
		{
			CheckEdit radio = new CheckEdit();
			radio.Name = name;
			radio.Properties.Caption = caption;
			radio.Properties.CheckStyle = CheckStyles.Radio;
			radio.Properties.RadioGroupIndex = 0;
			radio.Location = new System.Drawing.Point(12, y);
			radio.Size = new System.Drawing.Size(180, 19);
			return radio;
		}

		public CaptureOption OptionChoice
		{
			// Anything but Interval checked counts as Amount.
			get { return checkInterval.Checked ? CaptureOption.Interval : CaptureOption.Amount; }
		}

		public int OptionValue
		{
			// The cast drops any fraction, and the spinner's minimum keeps the result at 1 or
			// more.
			get { return (int)numValue.Value; }
		}
	}
}
