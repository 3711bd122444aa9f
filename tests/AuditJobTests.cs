/*
 * Drives the audit station through the test harness: each test opens a shell, picks a seeded
 * material, marks catalogue fields through their labels and answers the message forms that the
 * commands open. It then checks labels, tree icons, command states and what the in-memory server
 * recorded. The helpers wrap the two dialog answers and a tree lookup, so that each test reads as
 * a sequence of user actions.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Mam.Entity;
using MamClient2.CatalogueAuditPart;
using MamClient2.Example;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Xunit;

namespace MamClient2.Tests
{
	/// <summary>Marking, passing and rejecting in the audit station.</summary>
	public class AuditJobTests
	{
		/// <summary>
		/// Fills the message input form with msg and confirms it; each caller sets this up before
		/// the click or command that opens the form.
		/// </summary>
		static void AnswerMessage(string msg)
		{
			Harness.Answer<MessageInputForm>(f =>
			{
				Harness.Find<TextEdit>(f, "textBox1").Text = msg;
				Harness.Find<SimpleButton>(f, "buttonOK").PerformClick();
			});
		}

		/// <summary>
		/// Clicks each named field label, then sets one marker message for all of them through the
		/// SetCataAuditMarkerMsg command; an empty msg removes the mark, as the Director check
		/// below shows.
		/// </summary>
		static void Mark(ExampleShell shell, string msg, params string[] fields)
		{
			foreach (string f in fields)
				shell.Label(f).PerformClick();
			AnswerMessage(msg);
			shell.Run("SetCataAuditMarkerMsg");
		}

		/// <summary>
		/// Answers the audit form with msg, then runs the pass or reject command that opens it.
		/// </summary>
		static void Audit(ExampleShell shell, string command, string msg)
		{
			Harness.Answer<AuditMessageForm>(f =>
			{
				Harness.Find<TextEdit>(f, "textMsg").Text = msg;
				Harness.Find<SimpleButton>(f, "buttonOK").PerformClick();
			});
			shell.Run(command);
		}

		/// <summary>
		/// Searches only the root nodes and their direct children, by the text of the first column;
		/// Single throws if the name is absent or appears twice at those levels.
		/// </summary>
		static int Image(ExampleShell shell, string node)
		{
			var tree = shell.Tree();
			return tree.Nodes.Concat(tree.Nodes.SelectMany(n => n.Nodes)).Single(n => n.GetDisplayText(tree.Columns[0]) == node).ImageIndex;
		}

		[Fact]
		public void MarkFieldsShowsMessageAndFlag()
		{
			using (var shell = Harness.Open(true))
			{
				shell.Pick("Weather");
				var command = shell.ModuleWorkItem.Commands["SetCataAuditMarkerMsg"];
				// Before any field label is clicked, the marker message command is disabled.
				Assert.Equal(CommandStatus.Disabled, command.Status);
				Mark(shell, "Too long", "Title");
				Assert.True(shell.Label("Title").Marked);
				Assert.Equal("Too long", shell.Label("Title").Msg);

				shell.Label("Director").PerformClick();
				AnswerMessage("Vague");
				// The double click opens the message form, which the answer set up just above
				// fills with "Vague".
				shell.Label("Director").PerformDoubleClick();
				Assert.Equal("Vague", shell.Label("Director").Msg);

				// Marking Director again with an empty message clears its flag, while Title keeps
				// its own.
				Mark(shell, "", "Director");
				Assert.False(shell.Label("Director").Marked);
				shell.Focus("Main part");
				Assert.Equal(2, Image(shell, "Weather"));
				Assert.Equal(0, Image(shell, "Opening"));
			}
		}

		[Fact]
		public void PassRecordsTheMarkersAndMovesTheMaterialOn()
		{
			using (var shell = Harness.Open(true))
			{
				shell.Pick("Weather");
				Mark(shell, "Check", "Title");
				Audit(shell, "CataAuditPass", "Fine");
				// Exactly one audit result is expected, and it carries the single marker set
				// before passing.
				int id = shell.MatId("Weather");
				var result = shell.Server.GetAuditResults(id).Single();
				Assert.True(result.Pass);
				Assert.Equal("Fine", result.Msg);
				Assert.Equal("Title", result.CataMarkers.Single().FieldName);
				// After passing, the material must be Published and unlocked on the server, and
				// both commands disabled.
				Assert.Equal(MaterialState.Published, shell.Server.GetMaterial(id).State);
				Assert.False(shell.Server.IsLocked(id));
				Assert.Equal(CommandStatus.Disabled, shell.ModuleWorkItem.Commands["CataAuditPass"].Status);
				Assert.Equal(CommandStatus.Disabled, shell.ModuleWorkItem.Commands["SaveCatalogue"].Status);
			}
		}

		[Fact]
		public void RejectReturnsTheMaterialToTheChosenStep()
		{
			using (var shell = Harness.Open(true))
			{
				shell.Pick("Weather");
				Harness.Answer<AuditMessageForm>(f =>
				{
					// The reject form must offer only the Catalog step to return to; OK is pressed
					// without typing a message.
					Assert.Equal(new object[] { ActionNodeType.Catalog }, Harness.Find<ComboBox>(f, "comboNode").Items.Cast<object>());
					Harness.Find<SimpleButton>(f, "buttonOK").PerformClick();
				});
				shell.Run("CataAuditUnpass");
				int id = shell.MatId("Weather");
				Assert.False(shell.Server.GetAuditResults(id).Single().Pass);
				// The test expects the rejected material to be back in CatalogIng, with no further
				// rejecting or saving allowed.
				Assert.Equal(MaterialState.CatalogIng, shell.Server.GetMaterial(id).State);
				Assert.Equal(CommandStatus.Disabled, shell.ModuleWorkItem.Commands["CataAuditUnpass"].Status);
				Assert.Equal(CommandStatus.Disabled, shell.ModuleWorkItem.Commands["SaveCatalogue"].Status);
			}
		}

		[Fact]
		public void RejectWithNoWorkflowNodeForTheStateIsAnError()
		{
			using (var shell = Harness.Open(true))
			{
				// The material is put straight into the server in a working audit state and
				// announced on the global MaterialSelected topic, instead of being picked from the
				// list.
				var m = shell.Server.AddMaterial(new Material { Name = "Edited", State = MaterialState.EditPropAuditIng, FolderId = Seed.Folder, PatternId = 1 });
				shell.RootWorkItem.EventTopics["MaterialSelected"].Fire(shell, new MamEventArgs<Material>(m), shell.RootWorkItem, PublicationScope.Global);
				Assert.Throws<InvalidOperationException>(() => shell.Run("CataAuditUnpass"));
			}
		}

		[Fact]
		public void EarlierAuditMarksShowInTheCatalogueStation()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Documentary");
				// Opening the catalogue station shows no mark until an earlier audit result is
				// chosen.
				Assert.False(shell.Label("Title").Marked);
				shell.AuditResults.SelectedIndex = 0;
				// DoEvents lets the selection change be handled before the label is checked.
				Application.DoEvents();
				Assert.Equal("Spelling", shell.Label("Title").Msg);
				Assert.True(shell.Label("Title").Marked);
				Assert.Equal(2, Image(shell, "Documentary"));
			}
		}

		[Fact]
		public void UnsavedMarksComeBackWithTheMaterial()
		{
			using (var shell = Harness.Open(true))
			{
				shell.Pick("Weather");
				Mark(shell, "Later", "Title");
				// Picking another material and coming back must keep the marker that was never
				// sent to the server.
				shell.Pick("Sports");
				shell.Pick("Weather");
				Assert.Equal("Later", shell.Label("Title").Msg);
				Assert.True(shell.Label("Title").Marked);
			}
		}
	}
}
