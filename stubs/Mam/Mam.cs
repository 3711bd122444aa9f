// Stand-in for the media asset server client library's base types (Mam): time codes, update guard, material types.
using System;

namespace Mam
{
	public enum MaterialType { Video, Audio, Picture, Document }

	public struct TimeCode
	{
		public TimeCode(int fps, double seconds)
		{
			Fps = fps;
			Seconds = seconds;
			Frame = (long)Math.Round(seconds * fps);
		}

		public int Fps { get; }
		public long Frame { get; }
		public double Seconds { get; }

		public override string ToString()
		{
			long s = Frame / Fps;
			return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", s / 3600, s / 60 % 60, s % 60, Frame % Fps);
		}
	}

	// Busy while any Run() scope is open; scopes nest.
	public class LongTimeUpdateOperation
	{
		int _open;

		public bool IsBusy => _open > 0;

		public IDisposable Run()
		{
			_open++;
			return new Scope(this);
		}

		class Scope : IDisposable
		{
			LongTimeUpdateOperation _op;

			public Scope(LongTimeUpdateOperation op)
			{
				_op = op;
			}

			public void Dispose()
			{
				if (_op != null)
				{
					_op._open--;
					_op = null;
				}
			}
		}
	}
}
