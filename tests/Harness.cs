using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MamClient2;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Mam.Entity;
using Mam.EntityTransfer.Layout.Windows;
using MamClient2.CatalogueAuditPart;
using MamClient2.Example;
using MamClient2.Infrastructure.Interface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MamClient2.Tests
{
	/// <summary>Answers the module's message boxes as a user would, and keeps what they said.</summary>
	class Answers : IMessageBoxService
	{
		public readonly List<string> Errors = new List<string>();
		public bool Yes = true;
		public void ShowError(string msg) { Errors.Add(msg); }
		public bool AskYesNo(string question, string caption) { return Yes; }
	}

	/// <summary>A progress reporter whose user presses Cancel at step <see cref="CancelAt"/>.</summary>
	class Reporter : IProcessReporterService, IProcessReporter
	{
		public int CancelAt = int.MaxValue;
		public readonly List<string> Steps = new List<string>();
		public bool InProcessing { get; private set; }
		public bool IsPendingCancel { get { return Steps.Count >= CancelAt; } }
		public IProcessReporter CreateReporter(string title, int total) { InProcessing = true; return this; }
		public void Next(string info) { Steps.Add(info); }
		public void Dispose() { InProcessing = false; }
	}

	static class Harness
	{
		static string _video;
		public static string Video
		{
			get { return _video ?? (_video = Seed.MakeVideo(Path.Combine(Path.GetTempPath(), "mamclient-tests"))); }
		}

		/// <summary>The example's shell for a station, shown, with its seeded server.</summary>
		public static ExampleShell Open(bool audit, Answers answers = null, IProcessReporterService reporter = null)
		{
			ExampleShell shell = new ExampleShell(Seed.Create(Video), true, audit, answers ?? new Answers(), reporter);
			shell.Show();
			Application.DoEvents();
			return shell;
		}

		public static void Pick(this ExampleShell shell, string name)
		{
			for (int i = 0; i < shell.Materials.Items.Count; i++)
				if (shell.Materials.Items[i].ToString().Contains(" " + name + " "))
					shell.Materials.SelectedIndex = i;
			Application.DoEvents();
		}

		public static void Run(this ExampleShell shell, string command)
		{
			shell.ModuleWorkItem.Commands[command].Execute();
			Application.DoEvents();
		}

		public static T Find<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true).First(c => c is T);
		}

		public static IEnumerable<T> All<T>(Control root)
		{
			foreach (Control c in root.Controls)
			{
				if (c is T t)
					yield return t;
				foreach (T k in All<T>(c))
					yield return k;
			}
		}

		public static int MatId(this ExampleShell shell, string name)
		{
			return shell.Server.GetMaterials().Single(m => m.Name == name).Id;
		}

		public static Material Current(this ExampleShell shell)
		{
			return shell.ModuleWorkItem.Services.Get<ICatalogStateService>().Mat;
		}

		public static TreeList Tree(this ExampleShell shell)
		{
			return All<TreeList>(shell).Single();
		}

		public static List<string> TreeTexts(this ExampleShell shell)
		{
			var texts = new List<string>();
			Walk(shell.Tree().Nodes, n => texts.Add(n.GetDisplayText(shell.Tree().Columns[0])));
			return texts;
		}

		static void Walk(TreeListNodes nodes, Action<TreeListNode> act)
		{
			foreach (TreeListNode n in nodes)
			{
				act(n);
				Walk(n.Nodes, act);
			}
		}

		/// <summary>Focuses the tree node with that text, as a click does.</summary>
		public static void Focus(this ExampleShell shell, string text)
		{
			Walk(shell.Tree().Nodes, n =>
			{
				if (n.GetDisplayText(shell.Tree().Columns[0]) == text)
					shell.Tree().FocusedNode = n;
			});
			Application.DoEvents();
		}

		/// <summary>The shown data panel's editor of a field, null when no panel shows.</summary>
		public static TextBox Editor(this ExampleShell shell, string field)
		{
			return All<CataDataView>(shell).Single().Controls.Find(field, true).OfType<TextBox>().SingleOrDefault(c => c.Visible);
		}

		public static MarkLabel Label(this ExampleShell shell, string field)
		{
			return All<MarkLabel>(All<CataDataView>(shell).Single()).Single(l => l.Visible && l.FieldName == field);
		}

		/// <summary>The server's copy of a node of the open material.</summary>
		public static MamCatalogNode Node(this ExampleShell shell, string name)
		{
			return shell.Server.GetAllNodes(shell.Current().Id).Single(n => n.Key.Name == name).Key;
		}

		public static object Data(this ExampleShell shell, int matId, string node)
		{
			return shell.Server.GetAllNodes(matId).Single(n => n.Key.Name == node).Value;
		}

		public static string Title(this object data)
		{
			return (string)data.GetType().GetProperty("Title").GetValue(data);
		}

		/// <summary>Types into a tree's or list's open in-place editor and ends the edit with Enter
		/// as Mono hands on a user's key: the Enter character (WM_CHAR) comes before the key-down
		/// (WM_KEYDOWN) that ends the edit.</summary>
		public static void Type(Control owner, string text)
		{
			const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
			object holder = owner.GetType().GetField("item_control", flags)?.GetValue(owner) ?? owner;
			TextBox box = (TextBox)holder.GetType().GetField("edit_text_box", flags).GetValue(holder);
			box.Text = text;
			box.SelectionStart = text.Length;
			foreach (int msg in new[] { 0x102, 0x100 })
				typeof(TextBox).GetMethod("WndProc", flags).Invoke(box, new object[] { Message.Create(box.Handle, msg, (IntPtr)Keys.Enter, IntPtr.Zero) });
			Application.DoEvents();
		}

		/// <summary>Runs <paramref name="act"/> on the next modal dialog of type T once it shows.</summary>
		public static void Answer<T>(Action<T> act) where T : Form
		{
			EventHandler h = null;
			h = delegate
			{
				T f = Application.OpenForms.OfType<T>().LastOrDefault(x => x.Modal && x.Visible);
				if (f == null)
					return;
				Application.Idle -= h;
				act(f);
			};
			Application.Idle += h;
		}
	}
}
