/*
 * Covers the keyframe jobs on the example shell: single capture, automatic capture over the in-out
 * span, rename, delete with cancel, selection, the card cache and when capture is allowed. Cards
 * is the keyframe list view. Positions reads the server's frames for a node, sorted ascending so
 * capture order does not matter. CaptureAt sets the player and runs CaptureKeyFrame once per
 * position. Select pumps events after selecting so the list's handlers run before the next step.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using MamClient2.CatalogueAuditPart;
using MamClient2.Example;
using Microsoft.Practices.CompositeUI.Commands;
using Xunit;

namespace MamClient2.Tests
{
	/// <summary>Keyframes grabbed from the example's video through ffmpeg.</summary>
	public class KeyframeJobTests
	{
		static ListView Cards(ExampleShell shell)
		{
			return Harness.Find<ListView>(shell, "listView1");
		}

		static double[] Positions(ExampleShell shell, string node)
		{
			return shell.Server.GetNodeKeyFrames(shell.Node(node).Id).Select(k => k.Position).OrderBy(p => p).ToArray();
		}

		static void CaptureAt(ExampleShell shell, params double[] positions)
		{
			foreach (double p in positions)
			{
				shell.Player.Position = p;
				shell.Run("CaptureKeyFrame");
			}
		}

		static void Select(ListView cards, params int[] indexes)
		{
			foreach (int i in indexes)
				cards.Items[i].Selected = true;
			Application.DoEvents();
		}

		[Fact]
		public void CaptureKeyFrameAtThePlayerPosition()
		{
			var answers = new Answers();
			using (var shell = Harness.Open(false, answers))
			{
				shell.Pick("Evening news");
				// A capture at 3 stores one frame at that position, 320 pixels wide, and adds one
				// card.
				CaptureAt(shell, 3);
				var frame = shell.Server.GetNodeKeyFrames(shell.Node("Evening news").Id).Single();
				Assert.Equal(3, frame.Position);
				Assert.Equal(320, frame.Image.Width);
				Assert.Single(Cards(shell).Items);

				// On Broken media the capture reports an error holding the capture-fail resource
				// text and stores nothing.
				shell.Pick("Broken media");
				CaptureAt(shell, 1);
				Assert.Contains(Resources.MediaPlayerCannotPlayThisFile_CaptureKeyframeFail, answers.Errors.Single());
				Assert.Empty(Positions(shell, "Broken media"));
			}
		}

		/// <summary>In and out points from the player; steps that do not add up exactly give no
		/// frame at the out point.</summary>
		[Theory]
		[InlineData("checkAmount", 3, 0, 0.84, new double[] { 0, 0.28, 0.56 })]
		[InlineData("checkInterval", 8, 0.12, 16.12, new double[] { 0.12, 8.12 })]
		public void AutoCaptureByAmountAndByInterval(string option, int value, double inPoint, double outPoint, double[] expected)
		{
			var answers = new Answers();
			using (var shell = Harness.Open(false, answers))
			{
				shell.Pick("Evening news");
				shell.Player.Position = inPoint;
				shell.Player.MarkIn();
				shell.Player.Position = outPoint;
				shell.Player.MarkOut();
				// The options dialog is answered before the command runs. The answer ticks the
				// chosen mode, sets its value and presses OK.
				Harness.Answer<CaptureOptionForm>(f =>
				{
					Harness.Find<CheckEdit>(f, option).Checked = true;
					Harness.Find<NumericUpDown>(f, "numValue").Value = value;
					Harness.Find<SimpleButton>(f, "buttonOK").PerformClick();
				});
				shell.Run("AutoCaptureKeyFrame");
				// Amount 3 over 0 to 0.84 gives a step of 0.28 and frames at 0, 0.28 and 0.56.
				// Interval 8 from 0.12 to 16.12 gives 0.12 and 8.12. Rounding to two places
				// absorbs floating-point drift.
				Assert.Equal(expected, Positions(shell, "Evening news").Select(p => Math.Round(p, 2)));
				Assert.Equal(expected.Length, Cards(shell).Items.Count);
				Assert.Empty(answers.Errors);
			}
		}

		/// <summary>
		/// Renames the first card: RenameKeyFrame opens the list's in-place editor, and Type fills
		/// it and ends the edit with Enter.
		/// </summary>
		static void Rename(ExampleShell shell, string name)
		{
			Select(Cards(shell), 0);
			shell.Run("RenameKeyFrame");
			Harness.Type(Cards(shell), name);
		}

		/// <summary>A rename is saved from the node that was left too, by SaveCatalogue and by a
		/// material change.</summary>
		[Fact]
		public void RenameKeyFrameIsSaved()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				int top = shell.Node("Evening news").Id;
				CaptureAt(shell, 1);
				// The first rename is saved by SaveCatalogue after focus moved to Opening. The
				// second is saved by picking Sports after leaving the node. Both land on the root
				// node's single frame.
				Rename(shell, "Logo");
				shell.Focus("Opening");
				shell.Run("SaveCatalogue");
				Assert.Equal("Logo", shell.Server.GetNodeKeyFrames(top).Single().Name);

				shell.Focus("Evening news");
				Rename(shell, "Ten");
				shell.Focus("Opening");
				shell.Pick("Sports");
				Assert.Equal("Ten", shell.Server.GetNodeKeyFrames(top).Single().Name);
			}
		}

		[Fact]
		public void RenameOnANodeLeftIsSavedWhenNoNodeIsFocused()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				int top = shell.Node("Evening news").Id;
				CaptureAt(shell, 1);
				Rename(shell, "Logo");
				// Deleting Main part leaves no focused node, yet the rename made on the root
				// earlier is still saved.
				shell.Focus("Main part");
				shell.Run("DeleteCatalogueNode");
				Assert.Null(shell.Tree().FocusedNode);
				shell.Run("SaveCatalogue");
				Assert.Equal("Logo", shell.Server.GetNodeKeyFrames(top).Single().Name);
			}
		}

		[Fact]
		public void DeleteSelectedKeyFramesStopsAtCancel()
		{
			var reporter = new Reporter();
			using (var shell = Harness.Open(false, null, reporter))
			{
				shell.Pick("Evening news");
				CaptureAt(shell, 1, 2, 3);
				Select(Cards(shell), 0, 1);
				shell.Run("DeleteKeyFrame");
				Assert.Equal(new double[] { 3 }, Positions(shell, "Evening news"));
				Assert.Single(Cards(shell).Items);

				// Steps is cleared so the first delete's reports do not count. With CancelAt 1 the
				// cancel is pending after one reported step, and the frame at 3 survives.
				reporter.Steps.Clear();
				reporter.CancelAt = 1;
				Select(Cards(shell), 0);
				shell.Run("DeleteKeyFrame");
				Assert.Equal(new double[] { 3 }, Positions(shell, "Evening news"));
				Assert.Single(Cards(shell).Items);
			}
		}

		[Fact]
		public void SelectKeyFrameMovesThePlayer()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				CaptureAt(shell, 4, 9);
				// The player is reset first, so reaching 9 proves the selection moved it.
				shell.Player.Position = 0;
				Select(Cards(shell), 1);
				Assert.Equal(9, shell.Player.Position);
			}
		}

		[Fact]
		public void ZeroSpanCapturesNothingAndCardsComeBackFromTheCache()
		{
			using (var shell = Harness.Open(false))
			{
				shell.Pick("Evening news");
				shell.Focus("Opening");
				// In and out both at 0 make a zero span, and OK with default options captures
				// nothing.
				shell.Player.Position = 0;
				shell.Player.MarkIn();
				shell.Player.MarkOut();
				Harness.Answer<CaptureOptionForm>(f => Harness.Find<SimpleButton>(f, "buttonOK").PerformClick());
				shell.Run("AutoCaptureKeyFrame");
				Assert.Empty(Positions(shell, "Opening"));

				CaptureAt(shell, 2);
				// The card Tag kept before leaving Opening is the same object after returning, so
				// the cards come from a cache rather than being rebuilt.
				var card = Cards(shell).Items[0].Tag;
				shell.Focus("Main part");
				Assert.Empty(Cards(shell).Items);
				shell.Focus("Opening");
				Assert.Same(card, Cards(shell).Items[0].Tag);
			}
		}

		[Fact]
		public void CaptureNeedsUpdateRightANodeAndAMediaAddress()
		{
			using (var shell = Harness.Open(true))
			{
				// On the audit station, Weather allows capture. After the folder gets Audit,
				// Evening news does not, and with Update granted Sports still does not, so the
				// right alone is not enough.
				var capture = shell.ModuleWorkItem.Commands["CaptureKeyFrame"];
				shell.Pick("Weather");
				Assert.Equal(CommandStatus.Enabled, capture.Status);
				shell.Server.Grant(Seed.Folder, Mam.Entity.UserRights.Audit);
				shell.Pick("Evening news");
				Assert.Equal(CommandStatus.Disabled, capture.Status);
				shell.Server.Grant(Seed.Folder, Mam.Entity.UserRights.Update);
				shell.Pick("Sports");
				Assert.Equal(CommandStatus.Disabled, capture.Status);
			}
		}
	}
}
