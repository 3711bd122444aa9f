// Stand-in for the CAB commands, event broker and deck workspace.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Microsoft.Practices.CompositeUI.Commands
{
	public enum CommandStatus
	{
		Enabled,
		Disabled,
		Unavailable
	}

	public class Command
	{
		readonly List<object> _invokers = new List<object>();
		CommandStatus _status;
		internal EventHandler Handlers;

		internal Command(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public CommandStatus Status
		{
			get => _status;
			set
			{
				_status = value;
				_invokers.ForEach(Apply);
			}
		}

		void Apply(object i)
		{
			bool en = _status == CommandStatus.Enabled, vis = _status != CommandStatus.Unavailable;
			if (i is ToolStripItem t)
			{
				t.Enabled = en;
				t.Visible = vis;
			}
			else if (i is Control c)
			{
				c.Enabled = en;
				c.Visible = vis;
			}
		}

		public void AddInvoker(object invoker, string eventName)
		{
			EventInfo ev = invoker.GetType().GetEvent(eventName);
			EventHandler h = (s, e) => Execute();
			ev.AddEventHandler(invoker, Delegate.CreateDelegate(ev.EventHandlerType, h.Target, h.Method));
			_invokers.Add(invoker);
			Apply(invoker);
		}

		public void Execute()
		{
			if (_status == CommandStatus.Enabled)
				Handlers?.Invoke(this, EventArgs.Empty);
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class CommandHandlerAttribute : Attribute
	{
		public CommandHandlerAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}

namespace Microsoft.Practices.CompositeUI.EventBroker
{
	public enum PublicationScope
	{
		Global,
		WorkItem,
		Descendants
	}

	public enum ThreadOption
	{
		Publisher,
		Background,
		UserInterface
	}

	[AttributeUsage(AttributeTargets.Event)]
	public class EventPublicationAttribute : Attribute
	{
		public EventPublicationAttribute(string topic, PublicationScope scope)
		{
			Topic = topic;
			Scope = scope;
		}

		public string Topic { get; }
		public PublicationScope Scope { get; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class EventSubscriptionAttribute : Attribute
	{
		/// <summary>
		/// The thread argument is dropped here, so every subscriber runs on the thread that raises
		/// the event; in CAB, ThreadOption.UserInterface and ThreadOption.Background move the call
		/// to the UI thread or to a background thread.
		/// </summary>
		public EventSubscriptionAttribute(string topic, ThreadOption thread)
		{
			Topic = topic;
		}

		public string Topic { get; }
	}

	public class EventTopic
	{
		readonly List<KeyValuePair<object, MethodInfo>> _subs = new List<KeyValuePair<object, MethodInfo>>();

		internal void Add(object target, MethodInfo m) => _subs.Add(new KeyValuePair<object, MethodInfo>(target, m));

		/// <summary>
		/// The work item and scope are ignored, so every subscriber of the topic is called whatever
		/// the PublicationScope; in CAB, WorkItem and Descendants publications reach only
		/// subscribers in that work item or below it.
		/// </summary>
		public void Fire(object sender, EventArgs e, WorkItem wi, PublicationScope scope)
		{
			foreach (KeyValuePair<object, MethodInfo> s in _subs.ToArray())
			{
				try
				{
					s.Value.Invoke(s.Key, new object[] { sender, e });
				}
				catch (TargetInvocationException x)
				{
					ExceptionDispatchInfo.Capture(x.InnerException).Throw();
				}
			}
		}
	}

	public class EventTopicCollection
	{
		readonly Dictionary<string, EventTopic> _map = new Dictionary<string, EventTopic>();

		public EventTopic this[string topic]
		{
			get
			{
				if (!_map.TryGetValue(topic, out EventTopic t))
					_map[topic] = t = new EventTopic();
				return t;
			}
		}
	}
}

namespace Microsoft.Practices.CompositeUI.WinForms
{
	public class DeckWorkspace : Panel, IWorkspace
	{
		public object ActiveSmartPart { get; private set; }

		public void Show(object smartPart)
		{
			Control c = (Control)smartPart;
			if (ActiveSmartPart is Control old && old != c)
				old.Visible = false;
			if (!Controls.Contains(c))
			{
				c.Dock = DockStyle.Fill;
				Controls.Add(c);
			}
			c.Visible = true;
			c.BringToFront();
			ActiveSmartPart = c;
		}

		public void Close(object smartPart)
		{
			Control c = smartPart as Control;
			if (c == null || !Controls.Contains(c))
				return;
			Controls.Remove(c);
			ActiveSmartPart = Controls.Count > 0 ? Controls[0] : null;
			if (ActiveSmartPart != null)
				Controls[0].Visible = true;
		}
	}
}
