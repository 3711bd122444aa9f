/*
 * Runs the catalogue jobs end to end on a shown shell, each test with a freshly seeded server. The
 * jobs covered are opening a material, selecting, creating, deleting and renaming nodes, editing
 * and saving data, in and out points, and finishing. A test picks a material by name, acts through
 * commands or controls, and then checks both the UI and the server's stored copy. An edit counts
 * as saved only when the server reports it.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Mam.Entity;
using MamClient2.CatalogueAuditPart;
using Xunit;

namespace MamClient2.Tests
{
	/// <summary>The start and the catalogue jobs, through the example's shell.</summary>
	public class CatalogueJobTests
	{
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void StartShowsTheLayoutWithItsPanes(bool audit)
		{
			using (var shell = Harness.Open(audit))
			{
				// Each station's layout holds one tree, one data view and one keyframe view, and
				// panelAudit is visible only on an audit station.
				var layout = Harness.Find<LayoutView>(shell, "LayoutView");
				Assert.Single(Harness.All<CataNodeTreeView>(layout));
				Assert.Single(Harness.All<CataDataView>(layout));
				Assert.Single(Harness.All<CataKeyframeView>(layout));
				Assert.Equal(audit, Harness.Find<Control>(layout, "panelAudit").Visible);
			}
		}

		[Fact]
		public void OpenMaterialShowsTreeDataAndSavesThePreviousEdits()
		{
			using (var shell = Harness.Open(false))
			{
				// Opening a material locks it on the server. TreeTexts walks depth first, so the
				// root comes before its two children, and the card list shows the root's single
				// keyframe with its timecode.
				shell.Pick("Documentary");
				int id = shell.MatId("Documentary");
				Assert.True(shell.Server.IsLocked(id));
				Assert.Equal(new[] { "Documentary", "Opening", "Main part" }, shell.TreeTexts());
				Assert.Equal("Documentary title", shell.Editor("Title").Text);
				Assert.Equal("Test card 00:00:02:00", Harness.Find<ListView>(shell, "listView1").Items.Cast<ListViewItem>().Single().Text);

				shell.Editor("Title").Text = "Changed";
				// The panels are taken before the switch so their disposal can be checked after
				// it. Picking Sports saves the pending Title edit, unlocks the old material,
				// disposes its panels and leaves an empty tree.
				var panels = Harness.All<CataDataView>(shell).Single().Controls.Cast<Control>().ToList();
				shell.Pick("Sports");
				Assert.All(panels, p => Assert.True(p.IsDisposed));
				Assert.False(shell.Server.IsLocked(id));
				Assert.Equal("Changed", shell.Data(id, "Documentary").Title());
				Assert.Empty(shell.TreeTexts());
			}
		}

		[Fact]
		public void SelectNodeShowsItsDataAndMovesThePlayer()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				shell.Focus("Main part");
				Assert.Equal("Main part title", shell.Editor("Title").Text);
				// Focusing Main part shows its data, moves the player to 8 and shows the mark-in
				// button.
				Assert.Equal(8, shell.Player.Position);
				Assert.True(Harness.Find<Button>(shell.Player, "buttonMarkIn").Visible);
			}
		}

		[Fact]
		public void CreateNodeRefusesAnEmptyNameThenAddsIt()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				shell.Focus("Opening");
				// The first OK with an empty name must leave the form open. The second, with a
				// name, adds the node under the focused Opening node at level 2 and focuses it in
				// the tree.
				Harness.Answer<CreateCatalogueForm>(f =>
				{
					Harness.Find<SimpleButton>(f, "_buttonOK").PerformClick();
					Assert.True(f.Visible);
					Harness.Find<TextEdit>(f, "_textBoxName").Text = "Interview";
					Harness.Find<SimpleButton>(f, "_buttonOK").PerformClick();
				});
				shell.Run("CreateCatalogueNode");
				var node = shell.Server.GetAllNodes(shell.MatId("Evening news")).Single(n => n.Key.Name == "Interview").Key;
				Assert.Equal(shell.Node("Opening").Id, node.ParentId);
				Assert.Equal(2, node.Level);
				Assert.Equal("Interview", shell.Tree().FocusedNode.GetDisplayText(shell.Tree().Columns[0]));
			}
		}

		[Fact]
		public void DeleteNodeTakesItsChildren()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				// The test focuses no node, yet every node leaves both server and tree, and no
				// data panel is left to edit.
				shell.Run("DeleteCatalogueNode");
				Assert.Empty(shell.Server.GetAllNodes(shell.MatId("Evening news")));
				Assert.Empty(shell.TreeTexts());
				Assert.Null(shell.Editor("Title"));
			}
		}

		[Fact]
		public void RenameNodeIsSaved()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				shell.Focus("Opening");
				shell.Run("RenameCatalogueNode");
				// RenameCatalogueNode opens the tree's in-place editor, Type fills it and ends
				// with Enter, and SaveCatalogue stores the new name.
				Harness.Type(Harness.All<TreeView>(shell).Single(), "Intro");
				shell.Run("SaveCatalogue");
				Assert.Equal("Intro", shell.Node("Intro").Name);
			}
		}

		[Fact]
		public void EditDataAndSaveRefusesABadValue()
		{
			var answers = new Answers();
			using (var shell = Harness.Open(false, answers))
			{
				shell.Pick("Evening news");
				shell.Editor("Title").Text = "New title";
				shell.Editor("Year").Text = "1999";
				shell.Run("SaveCatalogue");
				int id = shell.MatId("Evening news");
				Assert.Equal(1999, ((ProgramEntity)shell.Data(id, "Evening news")).Year);

				// A Year that does not parse gives one error naming Year and refuses the whole
				// save, so the Title typed with it stays unsaved.
				shell.Editor("Year").Text = "soon";
				shell.Editor("Title").Text = "Not saved";
				shell.Run("SaveCatalogue");
				Assert.Contains("Year", answers.Errors.Single());
				Assert.Equal("New title", shell.Data(id, "Evening news").Title());
			}
		}

		[Fact]
		public void InAndOutPointsFromThePlayerAreSaved()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				shell.Focus("Opening");
				shell.Player.Position = 2;
				shell.Player.MarkIn();
				shell.Player.Position = 6.5;
				shell.Player.MarkOut();
				shell.Run("SaveCatalogue");
				var node = shell.Node("Opening");
				Assert.Equal(2, node.InPoint);
				Assert.Equal(6.5, node.OutPoint);
			}
		}

		[Fact]
		public void FinishCatalogueSubmitsTheMaterial()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				shell.Editor("Title").Text = "Final";
				// Finishing saves the edits, moves the material to AddPropAuditIng, unlocks it and
				// disables SaveCatalogue. The list item at id - 1 then shows the state in
				// brackets.
				shell.Run("FinishCatalogue");
				int id = shell.MatId("Evening news");
				Assert.Equal(MaterialState.AddPropAuditIng, shell.Server.GetMaterial(id).State);
				Assert.Equal("Final", shell.Data(id, "Evening news").Title());
				Assert.False(shell.Server.IsLocked(id));
				Assert.Equal(Microsoft.Practices.CompositeUI.Commands.CommandStatus.Disabled, shell.ModuleWorkItem.Commands["SaveCatalogue"].Status);
				Assert.Contains("[AddPropAuditIng]", shell.Materials.Items[id - 1].ToString());
			}
		}
	}
}
