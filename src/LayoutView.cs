/*
 * Lays out the catalogue-audit screen: a material caption, a hidden panel of audit buttons, and
 * split panes holding the node-tree, node-data and key-frame DeckWorkspaces. CAB injects the
 * presenter, which gets this view back. On load the three audit commands are bound to the buttons
 * before the presenter is told the view is ready. The presenter then sets the caption and the
 * panel's visibility through ILayoutView.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using Mam.Entity;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using MamClient2.CatalogueAuditPart.Constants;

namespace MamClient2.CatalogueAuditPart
{
	/// <summary>
	/// 编目审核的主界面: 左边目录树，右上编目数据，右下关键帧，顶部是当前素材和审核命令面板。
	/// The three DeckWorkspaces are registered by their Name when the view is built.
	/// </summary>
	[SmartPart]
	public class LayoutView : XtraUserControl, ILayoutView
	{
		private LayoutViewPresenter _presenter;
		private bool _auditPanelVisible;
		private SplitContainer splitContainer1;
		private SplitContainer splitContainer2;
		private DeckWorkspace catalogNodeTreeWorkspace;
		private DeckWorkspace catalogNodeDataWorkspace;
		private DeckWorkspace catalogKeyFrameWorkspace;
		private LabelControl labelMaterial;
		private PanelControl panelAudit;
		private SimpleButton buttonMarkMsg;
		private SimpleButton buttonPass;
		private SimpleButton buttonUnpass;

		/// <summary>
		/// Set by CAB when the view is built, before OnLoad, which relies on it.
		/// </summary>
		[CreateNew]
		public LayoutViewPresenter Presenter
		{
			set
			{
				_presenter = value;
				_presenter.View = this;
			}
		}

		public LayoutView()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			// The commands come from the presenter's WorkItem, so the buttons fire the handlers
			// registered there.
			_presenter.WorkItem.Commands[CommandNames.SetCataAuditMarkerMsg].AddInvoker(buttonMarkMsg, "Click");
			_presenter.WorkItem.Commands[CommandNames.CataAuditPass].AddInvoker(buttonPass, "Click");
			_presenter.WorkItem.Commands[CommandNames.CataAuditUnpass].AddInvoker(buttonUnpass, "Click");
			_presenter.OnViewReady();
			base.OnLoad(e);
		}

		#region ILayoutView 成员

		public void Display(Material mat)
		{
			// e.g. "{12} News CatalogIng"
			labelMaterial.Text = mat == null ? "" : "{" + mat.Id + "} " + mat.Name + " " + mat.State;
		}

		/// <summary>
		/// Kept in a field: Control.Visible reads false while the view itself is hidden.
		/// </summary>
		public bool AuditCommandPanelVisible
		{
			get { return _auditPanelVisible; }
			set
			{
				_auditPanelVisible = value;
				panelAudit.Visible = value;
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// The view disposes its presenter along with itself.
			if (disposing && _presenter != null)
				_presenter.Dispose();
			base.Dispose(disposing);
		}

		private static DeckWorkspace NewWorkspace(string name)
		{
			DeckWorkspace ws = new DeckWorkspace();
			ws.Name = name;
			ws.Dock = DockStyle.Fill;
			return ws;
		}

		/// <summary>
		/// Buttons are 110 wide at x 4, 118 and 232, leaving a 4-pixel gap between them.
		/// </summary>
		private static SimpleButton NewButton(string name, string text, int x)
		{
			SimpleButton btn = new SimpleButton();
			btn.Name = name;
			btn.Text = text;
			btn.Location = new System.Drawing.Point(x, 4);
			btn.Size = new System.Drawing.Size(110, 25);
			return btn;
		}

		private void InitializeComponent()
		{
			catalogNodeTreeWorkspace = NewWorkspace("CatalogNodeTreeWorkspace");
			catalogNodeDataWorkspace = NewWorkspace("CatalogNodeDataWorkspace");
			catalogKeyFrameWorkspace = NewWorkspace("CatalogKeyFrameWorkspace");
			buttonMarkMsg = NewButton("buttonMarkMsg", Resources.CreateNewMark, 4);
			buttonPass = NewButton("buttonPass", Resources.Pass, 118);
			buttonUnpass = NewButton("buttonUnpass", Resources.Unpass, 232);
			splitContainer1 = new SplitContainer();
			splitContainer2 = new SplitContainer();
			labelMaterial = new LabelControl();
			panelAudit = new PanelControl();
			SuspendLayout();

			Size = new System.Drawing.Size(800, 600);

			splitContainer2.Name = "splitContainer2";
			splitContainer2.Orientation = Orientation.Horizontal;
			splitContainer2.Dock = DockStyle.Fill;
			splitContainer2.Panel1.Controls.Add(catalogNodeDataWorkspace);
			splitContainer2.Panel2.Controls.Add(catalogKeyFrameWorkspace);

			splitContainer1.Name = "splitContainer1";
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Panel1.Controls.Add(catalogNodeTreeWorkspace);
			splitContainer1.Panel2.Controls.Add(splitContainer2);

			labelMaterial.Name = "labelMaterial";
			labelMaterial.Dock = DockStyle.Top;
			labelMaterial.Height = 20;

			panelAudit.Name = "panelAudit";
			panelAudit.Dock = DockStyle.Top;
			panelAudit.Height = 33;
			panelAudit.Visible = false;
			panelAudit.Controls.Add(buttonMarkMsg);
			panelAudit.Controls.Add(buttonPass);
			panelAudit.Controls.Add(buttonUnpass);

			// Docking goes from the last added: label on top, then the audit panel, then the panes.
			Controls.Add(splitContainer1);
			Controls.Add(panelAudit);
			Controls.Add(labelMaterial);
			Name = "LayoutView";
			ResumeLayout(false);
		}
	}
}
