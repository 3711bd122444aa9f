// Stand-in for the shell's message box, progress reporter and menu/toolbar extension services.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Commands;

namespace MamClient2
{
	public interface IMessageBoxService
	{
		void ShowError(string msg);
		bool AskYesNo(string question, string caption);
	}

	public class MessageBoxService : IMessageBoxService
	{
		public void ShowError(string msg) => MessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

		public bool AskYesNo(string question, string caption) =>
			MessageBox.Show(question, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
	}
}

namespace MamClient2.Infrastructure.Interface
{
	public interface IProcessReporterService
	{
		bool InProcessing { get; }
		IProcessReporter CreateReporter(string title, int total);
	}

	public interface IProcessReporter : IDisposable
	{
		void Next(string info);
		bool IsPendingCancel { get; }
	}

	public class ProcessReporterService : IProcessReporterService
	{
		int _open;

		public bool InProcessing => _open > 0;

		public IProcessReporter CreateReporter(string title, int total)
		{
			_open++;
			return new Reporter(this, title, total);
		}

		class Reporter : Form, IProcessReporter
		{
			readonly ProcessReporterService _svc;
			readonly Label _info = new Label { Dock = DockStyle.Top, Height = 24 };
			readonly ProgressBar _bar = new ProgressBar { Dock = DockStyle.Top };
			bool _closed;

			public Reporter(ProcessReporterService svc, string title, int total)
			{
				_svc = svc;
				Text = title;
				FormBorderStyle = FormBorderStyle.FixedDialog;
				ControlBox = false;
				StartPosition = FormStartPosition.CenterScreen;
				ClientSize = new Size(320, 90);
				_bar.Maximum = Math.Max(total, 1);
				Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom };
				cancel.Click += (s, e) => IsPendingCancel = true;
				Controls.AddRange(new Control[] { cancel, _bar, _info });
				Show();
			}

			public bool IsPendingCancel { get; private set; }

			public void Next(string info)
			{
				_info.Text = info;
				_bar.Value = Math.Min(_bar.Value + 1, _bar.Maximum);
				Application.DoEvents();
			}

			protected override void Dispose(bool disposing)
			{
				if (!_closed)
				{
					_closed = true;
					_svc._open--;
				}
				base.Dispose(disposing);
			}
		}
	}
}

namespace MamClient2.Infrastructure
{
	public interface IShellUIExtensionService
	{
		void AddTopMenu(string caption);
		void AddSubmenuItemAndButton(string topMenuCaption, Command cmd, string caption, Image image);
		void AddToolBarSeparator();
	}

	public class ShellUIExtensionService : IShellUIExtensionService
	{
		readonly MenuStrip _menu;
		readonly ToolStrip _toolBar;

		public ShellUIExtensionService(MenuStrip menu, ToolStrip toolBar)
		{
			_menu = menu;
			_toolBar = toolBar;
		}

		ToolStripMenuItem Top(string caption)
		{
			foreach (ToolStripItem i in _menu.Items)
				if (i is ToolStripMenuItem m && m.Text == caption)
					return m;
			ToolStripMenuItem n = new ToolStripMenuItem(caption);
			_menu.Items.Add(n);
			return n;
		}

		public void AddTopMenu(string caption) => Top(caption);

		public void AddSubmenuItemAndButton(string topMenuCaption, Command cmd, string caption, Image image)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(caption, image);
			Top(topMenuCaption).DropDownItems.Add(item);
			cmd.AddInvoker(item, "Click");
			ToolStripButton b = new ToolStripButton(caption, image) { ToolTipText = caption };
			b.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.Image;
			_toolBar.Items.Add(b);
			cmd.AddInvoker(b, "Click");
		}

		public void AddToolBarSeparator() => _toolBar.Items.Add(new ToolStripSeparator());
	}
}
