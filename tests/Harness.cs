using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MamClient2;
using MamClient2.Example;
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

	static class Harness
	{
		static string _video;
		public static string Video
		{
			get { return _video ?? (_video = Seed.MakeVideo(Path.Combine(Path.GetTempPath(), "mamclient-tests"))); }
		}

		/// <summary>The example's shell for a station, shown, with its seeded server.</summary>
		public static ExampleShell Open(bool audit, Answers answers = null)
		{
			ExampleShell shell = new ExampleShell(Seed.Create(Video), true, audit, answers ?? new Answers());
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
