/*
 * Makes the sample clip and the seeded server, then runs the shell with updating on. It is an
 * audit station only when the first argument is exactly "audit".
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace MamClient2.Example
{
	static class Program
	{
		/// <summary>
		/// Usage: Example.exe catalogue|audit
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			bool audit = args.Length > 0 && args[0] == "audit";
			string video = Seed.MakeVideo(Path.Combine(Path.GetTempPath(), "mamclient-example"));
			Application.EnableVisualStyles();
			Application.Run(new ExampleShell(Seed.Create(video), true, audit));
		}
	}
}
