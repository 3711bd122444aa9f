/*
 * Checks the rules beneath the jobs, mostly without a shell. It covers marks moving between a data
 * panel and a marker list through CataAuditDataPackage and AuditCenter, and the update and audit
 * rights CatalogStateService derives when given a material. It also covers the node form's level
 * radios and a save stopping on a bad value. Panel draws ProgramEntity's description so the labels
 * carry that entity's field names. State wires the service to a seeded MemoryServer through a bare
 * WorkItem. Levels writes the form as "top" or "child", then for each level "+" or "-" for enabled
 * plus "*" when checked.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Mam.Entity;
using Mam.EntityTransfer.Desc;
using Mam.EntityTransfer.Layout.Windows;
using Mam.Server;
using MamClient2.CatalogueAuditPart;
using MamClient2.Example;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI;
using Xunit;

namespace MamClient2.Tests
{
	/// <summary>The rules the jobs rest on: audit marks, rights, the node form's levels, saving.</summary>
	public class RuleTests
	{
		static WinEntityDataPanel Panel()
		{
			var panel = new WinEntityDataPanel(new Panel());
			panel.Draw(new EntityDescFactory().Create(typeof(ProgramEntity)), null);
			return panel;
		}

		static MarkLabel Label(WinEntityDataPanel panel, string field)
		{
			return (MarkLabel)panel.MarkLabels.Single(l => l.FieldName == field);
		}

		static MamAuditCataMarker Marker(int node, string field, string msg)
		{
			return new MamAuditCataMarker { NodeId = node, FieldName = field, Msg = msg };
		}

		[Fact]
		public void PackageFillsOneNodeAndReplacesIntoANewList()
		{
			var pack = new CataAuditDataPackage();
			var old = new List<MamAuditCataMarker> { Marker(1, "Title", "a"), Marker(2, "Year", "b") };
			pack.Markers = old;
			var panel = Panel();
			// FillDataTo(1) marks only node 1's fields, so Year, which belongs to node 2, stays
			// unmarked.
			pack.FillDataTo(1, panel);
			Assert.Equal(new[] { "Title" }, panel.MarkLabels.Where(l => l.Marked).Select(l => l.FieldName));
			Assert.Equal("a", Label(panel, "Title").Msg);

			Label(panel, "Title").Marked = false;
			Label(panel, "Director").Marked = true;
			Label(panel, "Director").Msg = "c";
			// Node 1's markers are replaced by the panel's marked labels, node 2's marker is kept,
			// and the result is a new list. Old keeps its 2 entries, and Markers becomes "2 Year
			// b" then "1 Director c".
			pack.ReplaceDataWith(1, panel);
			Assert.Equal(2, old.Count);
			Assert.Equal(new[] { "2 Year b", "1 Director c" }, pack.Markers.Select(m => m.NodeId + " " + m.FieldName + " " + m.Msg));
		}

		[Fact]
		public void AuditCenterKeepsAuditEditsAcrossModesAndNodes()
		{
			var center = new AuditCenter(null, null);
			center.AuditMode = CataAuditMode.Audit;
			var first = Panel();
			center.Attach(1, first);
			Assert.False(center.UserCanSetMessage);
			// In Audit mode a click replaces the selection, so only Year stays selected, and a
			// message can be set only once a label is selected.
			Label(first, "Title").PerformClick();
			Label(first, "Year").PerformClick();
			Assert.Equal(new[] { "Year" }, first.SelectedMarkLabels.Select(l => l.FieldName));
			Assert.True(center.UserCanSetMessage);
			center.SetMessageToSelectedMarkers("late");

			// In History mode the audit mark disappears and selecting gives no message right. Back
			// in Audit, the "late" message returns.
			center.AuditMode = CataAuditMode.History;
			Assert.False(Label(first, "Year").Marked);
			Label(first, "Title").Selected = true;
			Assert.False(center.UserCanSetMessage);
			center.AuditMode = CataAuditMode.Audit;
			Assert.Equal("late", Label(first, "Year").Msg);

			var second = Panel();
			// Attaching node 2 clears the first panel's marks; attaching node 1 again restores
			// them from the package.
			center.Attach(2, second);
			Assert.False(Label(first, "Year").Marked);
			center.Attach(1, first);
			Assert.True(Label(first, "Year").Marked);
			Assert.Equal(new[] { "1 Year late" }, center.AuditPackMarkers.Select(m => m.NodeId + " " + m.FieldName + " " + m.Msg));

			center.Reset();
			Label(first, "Title").PerformClick();
			Assert.False(center.UserCanSetMessage);
		}

		[Fact]
		public void HistoryMarkersStoredInAuditModeShowAtTheSwitch()
		{
			var center = new AuditCenter(null, null);
			center.AuditMode = CataAuditMode.Audit;
			var panel = Panel();
			center.Attach(1, panel);
			// History markers set while in Audit mode stay hidden until the switch to History,
			// where clicks select nothing.
			center.SetHistoryMarkers(new[] { Marker(1, "Title", "old") });
			Assert.False(Label(panel, "Title").Marked);
			center.AuditMode = CataAuditMode.History;
			Assert.Equal("old", Label(panel, "Title").Msg);
			Label(panel, "Year").PerformClick();
			Assert.Empty(panel.SelectedMarkLabels);
		}

		static CatalogStateService State(MemoryServer server)
		{
			// The service reaches the server only through the work item's IClientEntrance and
			// IPatternLocator services.
			var wi = new WorkItem();
			wi.Services.Add<IClientEntrance>(new ClientEntrance(server.Handle));
			wi.Services.Add<IPatternLocator>(new PatternLocator(server));
			return new CatalogStateService(true, true, wi);
		}

		static int Id(MemoryServer server, string name)
		{
			return server.GetMaterials().Single(m => m.Name == name).Id;
		}

		[Fact]
		public void UpdateRightFollowsStateFolderRightAndAuditorCanUpdate()
		{
			var server = Seed.Create(Harness.Video);
			var svc = State(server);
			svc.SetMaterial(server.GetMaterial(Id(server, "Evening news")));
			Assert.True(svc.CanUpdate);
			Assert.False(svc.CanAudit);

			svc.SetMaterial(server.GetMaterial(Id(server, "Weather")));
			Assert.True(svc.CanUpdate);
			Assert.True(svc.CanAudit);

			// Rights are worked out in SetMaterial, so the pattern change takes effect only after
			// Weather is set again. It drops update but keeps audit.
			server.GetPattern(1).Workflow.Nodes[1].AuditExt.AuditorCanUpdate = false;
			svc.SetMaterial(server.GetMaterial(Id(server, "Weather")));
			Assert.False(svc.CanUpdate);
			Assert.True(svc.CanAudit);

			server.Grant(Seed.Folder, UserRights.Audit);
			svc.SetMaterial(server.GetMaterial(Id(server, "Sports")));
			Assert.False(svc.CanUpdate);
		}

		[Fact]
		public void AFailedStartDropsBothRights()
		{
			var server = Seed.Create(Harness.Video);
			var svc = State(server);
			int id = Id(server, "Sports");
			// With the catalogue already started on the server, SetMaterial leaves both rights
			// false, yet Mat still holds the material.
			server.StartCatalog(id);
			svc.SetMaterial(server.GetMaterial(id));
			Assert.False(svc.CanUpdate);
			Assert.False(svc.CanAudit);
			Assert.Equal(id, svc.Mat.Id);
		}

		/// <summary>Opens the node form under a parent of that level (none for -1), checks and unchecks
		/// the top-level box if asked, and reads its level radios.</summary>
		static string Levels(int parentLevel, string missingEntity = null, bool toggleTop = false)
		{
			var pattern = new MamPattern
			{
				ProgramLayerEntityName = "P", SequenceLayerEntityName = "Q", SceneLayerEntityName = "S",
				ShotLayerEntityName = missingEntity == "Shot" ? null : "T"
			};
			var parent = parentLevel < 0 ? null : new MamCatalogNode { Id = 5, Name = "Parent", Level = parentLevel };
			using (var form = new CreateCatalogueForm(new Material { Id = 1, Name = "M" }, pattern, parent, 0, 10))
			{
				form.Show();
				if (toggleTop)
				{
					// The box is ticked and unticked to see which state the radios return to.
					Harness.Find<CheckEdit>(form, "_checkBoxTopNode").Checked = true;
					Harness.Find<CheckEdit>(form, "_checkBoxTopNode").Checked = false;
				}
				string Radio(string name)
				{
					var r = Harness.Find<CheckEdit>(form, name);
					return (r.Enabled ? "+" : "-") + (r.Checked ? "*" : "");
				}
				return (Harness.Find<CheckEdit>(form, "_checkBoxTopNode").Checked ? "top " : "child ")
					+ string.Join(" ", new[] { "Program", "Sequence", "Scene", "Shot" }.Select(l => Radio("_radioButton" + l + "Level")));
			}
		}

		[Fact]
		public void NodeFormOffersTheLevelsOfThePatternAndParent()
		{
			// No parent, or a level 3 parent, gives a top node with Program checked. A level 1
			// parent leaves Scene checked and Shot open. A missing Shot entity disables Shot, and
			// with it a level 2 parent leaves no level at all.
			Assert.Equal("top +* + + +", Levels(-1));
			Assert.Equal("child - - +* +", Levels(1));
			Assert.Equal("top +* + + +", Levels(3));
			Assert.Equal("child - - +* -", Levels(1, "Shot"));
			Assert.Equal("child - - - -", Levels(2, "Shot", true));
		}

		[Fact]
		public void SaveStopsAtTheFirstPanelWithABadValue()
		{
			var answers = new Answers();
			using (var shell = Harness.Open(false, answers))
			{
				shell.Pick("Evening news");
				shell.Editor("Year").Text = "never";
				// Year is left bad on the root's panel before moving on, so the save stops there
				// and Opening's new title never reaches the server.
				shell.Focus("Opening");
				shell.Editor("Title").Text = "Not saved";
				shell.Run("SaveCatalogue");
				Assert.Single(answers.Errors);
				Assert.Equal("Opening title", shell.Data(1, "Opening").Title());
			}
		}
	}
}
