// Stand-in for the DevExpress XtraEditors controls (forms, text, check and radio edits, panel, message box).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, NoBorder, Simple }

	public enum CheckStyles { Standard, Radio }
}

namespace DevExpress.XtraEditors
{
	public class XtraForm : Form
	{
	}

	public class XtraUserControl : UserControl
	{
	}

	public class LabelControl : Label
	{
	}

	public class SimpleButton : Button
	{
	}

	public static class XtraMessageBox
	{
		/// <summary>
		/// Shows the standard Windows message box, without the DevExpress skin.
		/// </summary>
		public static DialogResult Show(string text)
		{
			return MessageBox.Show(text);
		}
	}

	public class PanelControl : Panel
	{
		public new BorderStyles BorderStyle
		{
			get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
			set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}
	}

	public class EditProperties : ISupportInitialize
	{
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}

	public class TextEdit : Control
	{
		readonly TextBox _box = new TextBox { Dock = DockStyle.Fill };

		public TextEdit()
		{
			Properties = new TextEditProperties(_box);
			_box.TextChanged += (s, e) => OnTextChanged(e);
			Controls.Add(_box);
			Size = new Size(100, _box.PreferredHeight);
		}

		public TextEditProperties Properties { get; }

		public override string Text
		{
			get { return _box.Text; }
			set { _box.Text = value; }
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			_box.Focus();
		}
	}

	public class TextEditProperties : EditProperties
	{
		readonly TextBox _box;

		internal TextEditProperties(TextBox box)
		{
			_box = box;
		}

		public int MaxLength
		{
			get { return _box.MaxLength; }
			set { _box.MaxLength = value; }
		}

		public bool ReadOnly
		{
			get { return _box.ReadOnly; }
			set { _box.ReadOnly = value; }
		}
	}

	public class CheckEdit : CheckBox
	{
		public CheckEdit()
		{
			Properties = new CheckEditProperties(this);
		}

		public CheckEditProperties Properties { get; }

		bool Radio
		{
			get { return Properties.CheckStyle == CheckStyles.Radio; }
		}

		protected override void OnClick(EventArgs e)
		{
			if (Radio)
			{
				Checked = true;
			}
			else
			{
				base.OnClick(e);
			}
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			base.OnCheckedChanged(e);
			if (Radio && Checked && Properties.RadioGroupIndex >= 0 && Parent != null)
			{
				foreach (Control c in Parent.Controls)
				{
					CheckEdit other = c as CheckEdit;
					if (other != null && other != this && other.Radio && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex)
					{
						other.Checked = false;
					}
				}
			}
		}

		/// <summary>
		/// The radio style is painted with the standard Windows radio glyph rather than a
		/// DevExpress skin.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!Radio)
			{
				base.OnPaint(e);
				return;
			}
			e.Graphics.Clear(BackColor);
			int y = (Height - 13) / 2;
			ControlPaint.DrawRadioButton(e.Graphics, 0, y, 13, 13, (Checked ? ButtonState.Checked : ButtonState.Normal) | (Enabled ? 0 : ButtonState.Inactive));
			TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(16, 0, Width - 16, Height), Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}

	public class CheckEditProperties : EditProperties
	{
		readonly CheckEdit _owner;
		CheckStyles _style;

		internal CheckEditProperties(CheckEdit owner)
		{
			_owner = owner;
		}

		public string Caption
		{
			get { return _owner.Text; }
			set { _owner.Text = value; }
		}

		public CheckStyles CheckStyle
		{
			get { return _style; }
			set
			{
				_style = value;
				_owner.Invalidate();
			}
		}

		public int RadioGroupIndex { get; set; } = -1;
	}
}
