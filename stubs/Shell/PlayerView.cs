// Stand-in for the shell's media player part: follows the position and span, marks in/out points.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mam.Entity;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace MamClient2.PlayerPart
{
	public class PlayerView : UserControl
	{
		readonly Label _label = new Label { Dock = DockStyle.Top, Height = 20 };
		readonly TrackBar _bar = new TrackBar { Dock = DockStyle.Top, TickStyle = TickStyle.None };
		readonly Button _in = new Button { Name = "buttonMarkIn", Text = "Mark in", Visible = false };
		readonly Button _out = new Button { Name = "buttonMarkOut", Text = "Mark out", Visible = false, Left = 80 };
		double _pos, _spanIn, _spanOut, _markIn, _markOut;

		public PlayerView()
		{
			_bar.Scroll += (s, e) => Position = _bar.Value / 100.0;
			_in.Click += (s, e) => MarkIn();
			_out.Click += (s, e) => MarkOut();
			Panel buttons = new Panel { Dock = DockStyle.Top, Height = 28 };
			buttons.Controls.AddRange(new Control[] { _in, _out });
			Controls.AddRange(new Control[] { buttons, _bar, _label });
		}

		[ServiceDependency]
		public WorkItem WorkItem { get; set; }

		[EventPublication("PlayerChangeInOutPoint", PublicationScope.Global)]
		public event EventHandler<MamEventArgs<KeyValuePair<double, double>>> PlayerChangeInOutPoint;

		public double Position
		{
			get => _pos;
			set
			{
				_pos = value;
				_bar.Value = Math.Max(_bar.Minimum, Math.Min(_bar.Maximum, (int)(value * 100)));
				_label.Text = $"{_pos:0.00} s   [{_spanIn:0.00} - {_spanOut:0.00}]   in {_markIn:0.00} out {_markOut:0.00}";
			}
		}

		[EventSubscription("GoToStreamFrame", ThreadOption.UserInterface)]
		public void OnGoToStreamFrame(object sender, MamEventArgs<Mam.TimeCode> e) => Position = e.Data.Seconds;

		[EventSubscription("MediaTimeSpanChanged", ThreadOption.UserInterface)]
		public void OnMediaTimeSpanChanged(object sender, MamEventArgs<KeyValuePair<double, double>> e)
		{
			_markIn = _spanIn = e.Data.Key;
			_markOut = _spanOut = e.Data.Value;
			_bar.Minimum = 0;
			_bar.Maximum = Math.Max((int)(_spanOut * 100), _bar.Minimum);
			_bar.Minimum = Math.Min((int)(_spanIn * 100), _bar.Maximum);
			Position = _pos;
		}

		[EventSubscription("PlayerMarkButtonVisibleChanged", ThreadOption.UserInterface)]
		public void OnPlayerMarkButtonVisibleChanged(object sender, EventArgs e)
		{
			_in.Visible = _out.Visible = Equals(WorkItem.State["PlayerPartMode"], PlayerPartMode.CatalogAvaiable);
		}

		[EventSubscription("QueryCurrentMediaPosition", ThreadOption.UserInterface)]
		public void OnQueryCurrentMediaPosition(object sender, EventArgs e) => ((MamEventArgs<double>)e).Data = Position;

		public void MarkIn()
		{
			_markIn = Position;
			FireInOut();
		}

		public void MarkOut()
		{
			_markOut = Position;
			FireInOut();
		}

		void FireInOut()
		{
			Position = _pos;
			PlayerChangeInOutPoint?.Invoke(this, new MamEventArgs<KeyValuePair<double, double>>(new KeyValuePair<double, double>(_markIn, _markOut)));
		}
	}
}
