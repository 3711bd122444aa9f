// Stand-in for the server library's Windows Forms entity data panel (mark labels and text editors per field).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Mam.EntityTransfer.Layout.Windows
{
	public class MarkLabel : Label, IMarkLabel
	{
		readonly WinEntityDataPanel _owner;
		internal readonly string Caption;
		bool _selected, _marked;
		string _msg;

		internal MarkLabel(WinEntityDataPanel owner, string fieldName, string caption)
		{
			_owner = owner;
			FieldName = fieldName;
			Caption = caption;
			AutoSize = true;
			Anchor = AnchorStyles.Left;
			Cursor = Cursors.Hand;
			UpdateLook();
		}

		public string FieldName { get; }
		public bool Selected { get => _selected; set { _selected = value; UpdateLook(); } }
		public bool Marked { get => _marked; set { _marked = value; UpdateLook(); } }
		public string Msg { get => _msg; set { _msg = value; UpdateLook(); } }

		void UpdateLook()
		{
			Text = _marked ? Caption + " (!)" : Caption;
			ForeColor = _marked ? Color.Red : SystemColors.ControlText;
			BackColor = _selected ? Color.LightSkyBlue : Color.Transparent;
			_owner.Tip.SetToolTip(this, _marked ? _msg : null);
		}

		public void PerformClick() => OnClick(EventArgs.Empty);
		public void PerformDoubleClick() => OnDoubleClick(EventArgs.Empty);

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			_owner.RaiseClick(this, false);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			_owner.RaiseClick(this, true);
		}
	}

	public class WinEntityDataPanel : IEntityDataPanel, IMarkLabelContainer
	{
		readonly Control _host;
		readonly List<IMarkLabel> _labels = new List<IMarkLabel>();
		readonly List<KeyValuePair<PropertyInfo, TextBox>> _editors = new List<KeyValuePair<PropertyInfo, TextBox>>();
		internal readonly ToolTip Tip = new ToolTip();
		bool _loading, _modified, _readOnly;

		public WinEntityDataPanel(Control host)
		{
			_host = host;
		}

		public event EventHandler DataModified;
		public event MarkLabelEventHandler MarkLabelClick;
		public event MarkLabelEventHandler MarkLabelDblClick;

		public IList<IMarkLabel> MarkLabels => _labels;
		public IEnumerable<IMarkLabel> SelectedMarkLabels => _labels.Where(l => l.Selected).ToList();
		public bool IsModified => _modified;

		public bool ReadyOnly
		{
			get => _readOnly;
			set
			{
				_readOnly = value;
				foreach (var e in _editors)
					e.Value.ReadOnly = value;
			}
		}

		internal void RaiseClick(MarkLabel l, bool dbl)
		{
			(dbl ? MarkLabelDblClick : MarkLabelClick)?.Invoke(l);
		}

		public void Draw(IEntityDesc desc, IEntityLayout layout)
		{
			var names = layout?.FieldNames ?? new List<string>();
			var fields = names.Select(n => desc.Fields.FirstOrDefault(f => f.Name == n)).Where(f => f != null)
				.Concat(desc.Fields.Where(f => !names.Contains(f.Name))).ToList();
			var table = new TableLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, ColumnCount = 2, RowCount = fields.Count + 1 };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			foreach (var f in fields)
			{
				var label = new MarkLabel(this, f.Name, layout != null ? layout.GetCaption(f.Name) : f.Name);
				var box = new TextBox { Name = f.Name, Dock = DockStyle.Fill, ReadOnly = _readOnly };
				box.TextChanged += (s, e) =>
				{
					if (_loading)
						return;
					_modified = true;
					DataModified?.Invoke(this, EventArgs.Empty);
				};
				_labels.Add(label);
				_editors.Add(new KeyValuePair<PropertyInfo, TextBox>(f, box));
				table.Controls.Add(label);
				table.Controls.Add(box);
			}
			_host.Controls.Add(table);
		}

		public void SetData(object data)
		{
			_loading = true;
			foreach (var e in _editors)
			{
				var v = e.Key.GetValue(data);
				e.Value.Text = v is IFormattable f ? f.ToString(v is double || v is float ? "R" : null, CultureInfo.InvariantCulture) : v?.ToString() ?? "";
			}
			_loading = false;
		}

		public bool GetData(object data, out string err)
		{
			var values = new object[_editors.Count];
			for (int i = 0; i < values.Length; i++)
			{
				var p = _editors[i].Key;
				string text = _editors[i].Value.Text;
				var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
				try
				{
					if (text.Length == 0 && (t == typeof(string) || t != p.PropertyType))
						values[i] = null;
					else
						values[i] = Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
				}
				catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
				{
					string caption = ((MarkLabel)_labels[i]).Caption;
					err = string.Format("{0}: '{1}' is not a valid {2}.", caption == p.Name ? p.Name : caption + " (" + p.Name + ")", text, t.Name);
					return false;
				}
			}
			for (int i = 0; i < values.Length; i++)
				_editors[i].Key.SetValue(data, values[i]);
			err = null;
			return true;
		}

		public void ClearModifyFlag()
		{
			_modified = false;
		}

		public void ClearAllMarkLabel()
		{
			foreach (var l in _labels)
			{
				l.Selected = false;
				l.Marked = false;
				l.Msg = null;
			}
		}
	}
}
