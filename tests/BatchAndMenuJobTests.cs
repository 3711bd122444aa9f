/*
 * Drives the example shell's batch catalogue import and its station menus. Import queues two
 * dialog answers before running BatchImportCatalogue, because the dialogs are modal and the
 * harness's Idle handlers act on them while the command is still running. The first answer fills
 * the open dialog's empty combo box with the bundled data/batch.xls path and presses Open. The
 * second copies the result list and closes it, so the rows are filled by the time Run returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MamClient2.CatalogueAuditPart;
using MamClient2.Example;
using Xunit;

namespace MamClient2.Tests
{
	/// <summary>Batch import from an .xls file and the station menus.</summary>
	public class BatchAndMenuJobTests
	{
		static string[][] Import(ExampleShell shell)
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "batch.xls");
			string[][] rows = null;
			// Answer<Form> matches any modal form, so it has to be queued first. It handles the
			// first dialog to show and then unhooks itself, before the result form appears.
			Harness.Answer<Form>(f =>
			{
				f.Controls.OfType<ComboBox>().Single(c => c.Text == "").Text = file;
				f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
			});
			Harness.Answer<BatchCataImportResultForm>(f =>
			{
				// Each list item becomes the texts of its subitems; the tests parse column 1 as a
				// bool and look for the error in column 3.
				rows = Harness.Find<ListView>(f, "listResult").Items.Cast<ListViewItem>()
					.Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
				f.Close();
			});
			shell.Run("BatchImportCatalogue");
			return rows;
		}

		[Fact]
		public void BatchImportTriesEveryRowAndListsTheResults()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				var rows = Import(shell);
				// Row 2 fails with a message naming 999 while rows 1 and 3 succeed, and the good
				// rows still reach material 1's nodes, so one bad row does not stop the rest.
				Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r[0]));
				Assert.Equal(new[] { true, false, true }, rows.Select(r => bool.Parse(r[1])));
				Assert.Equal(new[] { "1", "0", "1" }, rows.Select(r => r[2]));
				Assert.Contains("999", rows[1][3]);
				Assert.Equal("Weather report", shell.Data(1, "Weather").Title());
				Assert.Equal("Morning news", shell.Data(1, "Headlines").Title());
			}
		}

		[Fact]
		public void CancelStopsTheImport()
		{
			// IsPendingCancel turns true once two steps are reported, so the import stops on its
			// second line. Only one row is listed, and no Weather node reaches material 1.
			var reporter = new Reporter { CancelAt = 2 };
			using (var shell = Harness.Open(false, null, reporter))
			{
				shell.Pick("Evening news");
				Assert.Single(Import(shell));
				Assert.Equal(string.Format(Resources.ImportLineX, 2), reporter.Steps.Last());
				Assert.DoesNotContain(shell.Server.GetAllNodes(1), n => n.Key.Name == "Weather");
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void StationMenusAndCommandStates(bool audit)
		{
			using (var shell = Harness.Open(audit))
			{
				var tops = Harness.All<MenuStrip>(shell).Single().Items.Cast<ToolStripMenuItem>().ToList();
				Assert.Contains(tops, t => t.Text == Resources.Catalog);
				Assert.Equal(audit, tops.Any(t => t.Text == Resources.CataAudit));
				var buttons = Harness.All<ToolStrip>(shell).Single(t => !(t is MenuStrip)).Items.OfType<ToolStripButton>().ToList();
				Func<string, bool> enabled = text => buttons.Single(b => b.Text == text).Enabled;

				// The audit station opens Weather and the other opens Evening news. ApplyCatalog
				// is enabled only without audit, and CreateNewMark only after a mark label is
				// clicked.
				shell.Pick(audit ? "Weather" : "Evening news");
				Assert.Equal(!audit, enabled(Resources.ApplyCatalog));
				Assert.True(enabled(Resources.SaveCatalog));
				if (audit)
				{
					Assert.True(enabled(Resources.Pass));
					Assert.True(enabled(Resources.Unpass));
					Assert.False(enabled(Resources.CreateNewMark));
					shell.Label("Title").PerformClick();
					Assert.True(enabled(Resources.CreateNewMark));
				}

				shell.Editor("Title").Text = "Via menu";
				// The save goes through the Catalog menu's item and is checked on whichever
				// material is open.
				tops.Single(t => t.Text == Resources.Catalog).DropDownItems.Cast<ToolStripItem>()
					.Single(i => i.Text == Resources.SaveCatalog).PerformClick();
				Assert.Equal("Via menu", shell.Data(shell.Current().Id, shell.Current().Name).Title());
			}
		}
	}
}
