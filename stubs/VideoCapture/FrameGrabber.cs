// Stand-in for the video frame capture library: grabs one frame with Debian's ffmpeg.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Jillzhang.VideoCapture
{
	public static class FrameGrabber
	{
		public static Bitmap GetFrameFromVideo(string url, double seconds)
		{
			string tmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			string args = string.Format(CultureInfo.InvariantCulture,
				"-nostdin -v error -y -ss {0} -i \"{1}\" -frames:v 1 -f image2 -vcodec png \"{2}\"", seconds, url, tmp);
			var psi = new ProcessStartInfo("ffmpeg", args) { UseShellExecute = false, RedirectStandardError = true, CreateNoWindow = true };
			try
			{
				string err;
				int code;
				using (var p = Process.Start(psi))
				{
					var read = p.StandardError.ReadToEndAsync();
					if (!p.WaitForExit(30000))
					{
						p.Kill();
						throw new Exception("ffmpeg timed out reading " + url);
					}
					err = read.Result.Trim();
					code = p.ExitCode;
				}
				if (code != 0 || !File.Exists(tmp) || new FileInfo(tmp).Length == 0)
					throw new Exception(string.Format(CultureInfo.InvariantCulture, "Cannot grab a frame at {0}s from {1}: {2}",
						seconds, url, err.Length > 0 ? err : "no image produced"));
				using (var img = Image.FromFile(tmp))
					return new Bitmap(img);
			}
			finally
			{
				File.Delete(tmp);
			}
		}
	}
}
