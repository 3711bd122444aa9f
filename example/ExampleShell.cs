/*
 * Hosts the catalogue-audit module in a test window backed by a MemoryServer. The constructor lays
 * out the controls and puts the shell services and the main DeckWorkspace into RootWorkItem. It
 * then starts the module under that root and adds the player to the module's WorkItem. Picking a
 * material raises MaterialSelected and refills the audit list from the server, and picking an
 * audit result raises AuditResultSelected. On Load the station-activated event goes out before the
 * material list is filled, and each MaterialChanged event refills that list on the UI thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mam.Entity;
using Mam.Server;
using MamClient2.CatalogueAuditPart;
using MamClient2.Infrastructure;
using MamClient2.Infrastructure.Interface;
using MamClient2.PlayerPart;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.WinForms;

namespace MamClient2.Example
{
	/// <summary>
	/// The shell's part: root WorkItem with the shell services, a main window with menu, toolbar,
	/// material list, the material's audit results and the player; runs the module's start.
	/// </summary>
	public class ExampleShell : Form
	{
		public readonly WorkItem RootWorkItem = new WorkItem();
		public readonly WorkItem ModuleWorkItem;
		public readonly MemoryServer Server;
		public readonly ListBox Materials = new ListBox { Dock = DockStyle.Fill, Name = "Materials" };
		public readonly ListBox AuditResults = new ListBox { Dock = DockStyle.Bottom, Height = 120, Name = "AuditResults" };
		public readonly PlayerView Player = new PlayerView { Dock = DockStyle.Bottom, Height = 90 };

		/// <summary>
		/// Global scope lets subscribers in any WorkItem, the module's included, receive these
		/// events; the broker wires them once the shell is added to RootWorkItem.Items.
		/// </summary>
		[EventPublication("MaterialSelected", PublicationScope.Global)]
		public event EventHandler<MamEventArgs<Material>> MaterialSelected;

		[EventPublication("AuditResultSelected", PublicationScope.Global)]
		public event EventHandler<MamEventArgs<MamAuditResult>> AuditResultSelected;

		[EventPublication("MamStationActived", PublicationScope.Global)]
		public event EventHandler<EventArgs> MamStationActived;

		public ExampleShell(MemoryServer server, bool enableUpdate, bool enableAudit, IMessageBoxService msgBox = null, IProcessReporterService reporter = null)
		{
			Server = server;
			Text = enableAudit ? "Catalogue audit station" : "Catalogue station";
			Size = new Size(1100, 760);
			MenuStrip menu = new MenuStrip();
			ToolStrip toolBar = new ToolStrip();
			DeckWorkspace main = new DeckWorkspace { Dock = DockStyle.Fill, Name = "MainWorkspace" };
			Panel left = new Panel { Dock = DockStyle.Left, Width = 220 };
			left.Controls.Add(Materials);
			left.Controls.Add(AuditResults);
			// Docking is laid out from the last added control: menu on top, then toolbar, left
			// panel, player at the bottom, and the workspace fills the rest; inside the left panel
			// the audit list takes the bottom.
			Controls.Add(main);
			Controls.Add(Player);
			Controls.Add(left);
			Controls.Add(toolBar);
			Controls.Add(menu);
			MainMenuStrip = menu;

			// The services go in before the module starts, so they already exist when its parts
			// are built under this root.
			RootWorkItem.Services.Add<IClientEntrance>(new ClientEntrance(server.Handle));
			RootWorkItem.Services.Add<IPatternLocator>(new PatternLocator(server));
			RootWorkItem.Services.Add<IMessageBoxService>(msgBox ?? new MessageBoxService());
			RootWorkItem.Services.Add<IProcessReporterService>(reporter ?? new ProcessReporterService());
			RootWorkItem.Services.Add<IShellUIExtensionService>(new ShellUIExtensionService(menu, toolBar));
			RootWorkItem.Services.Add<IBatchCatalogImportFileService>(new BatchCatalogImportFileService());
			RootWorkItem.Services.Add<IBatchCatalogService>(new BatchCatalogService(server.Handle));
			RootWorkItem.Workspaces.Add(main, main.Name);
			RootWorkItem.Items.Add(this);

			// The player goes into the module's child WorkItem so it is built there with the
			// module's services and events.
			ModuleWorkItem = CatalogueAuditModule.Start(RootWorkItem, main.Name, enableUpdate, enableAudit);
			ModuleWorkItem.Items.Add(Player);

			Materials.SelectedIndexChanged += delegate { SelectMaterial(); };
			AuditResults.SelectedIndexChanged += delegate
			{
				// Nothing is raised without a subscriber or with an empty selection.
				if (AuditResultSelected != null && AuditResults.SelectedItem != null)
					AuditResultSelected(this, new MamEventArgs<MamAuditResult>(((Item<MamAuditResult>)AuditResults.SelectedItem).Value));
			};
			Load += delegate
			{
				if (MamStationActived != null)
					MamStationActived(this, EventArgs.Empty);
				FillMaterials();
			};
		}

		[EventSubscription("MaterialChanged", ThreadOption.UserInterface)]
		public void OnMaterialChanged(object sender, MamEventArgs<Material> e)
		{
			FillMaterials();
		}

		void FillMaterials()
		{
			// The index is read before Clear. The selection itself is not set back, but if that
			// index still exists, the audit list is refilled for whatever material now sits there.
			int sel = Materials.SelectedIndex;
			Materials.BeginUpdate();
			Materials.Items.Clear();
			foreach (Material m in Server.GetMaterials())
				Materials.Items.Add(new Item<Material>(m, m.Id + " " + m.Name + " [" + m.State + "]"));
			Materials.EndUpdate();
			if (sel >= 0 && sel < Materials.Items.Count)
				FillAuditResults(((Item<Material>)Materials.Items[sel]).Value);
		}

		void SelectMaterial()
		{
			Item<Material> item = Materials.SelectedItem as Item<Material>;
			if (item == null)
				return;
			if (MaterialSelected != null)
				MaterialSelected(this, new MamEventArgs<Material>(item.Value));
			FillAuditResults(item.Value);
		}

		void FillAuditResults(Material m)
		{
			AuditResults.Items.Clear();
			foreach (MamAuditResult r in Server.GetAuditResults(m.Id))
				AuditResults.Items.Add(new Item<MamAuditResult>(r, (r.Pass ? "Passed: " : "Rejected: ") + r.Msg));
		}

		/// <summary>
		/// ListBox displays ToString, so the shown text is kept apart from the value the handlers
		/// read back.
		/// </summary>
		class Item<T>
		{
			public readonly T Value;
			readonly string _text;
			public Item(T value, string text) { Value = value; _text = text; }
			public override string ToString() { return _text; }
		}
	}
}
