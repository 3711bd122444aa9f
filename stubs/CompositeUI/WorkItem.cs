// Stand-in for the Composite UI Application Block (CAB): work items, services, builder.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
	public class WorkItem
	{
		public WorkItem()
		{
			Services = new ServiceCollection(this);
			Commands = new CommandCollection();
			Workspaces = new WorkspaceCollection(this);
			WorkItems = new WorkItemCollection(this);
			Items = new ItemCollection(this);
			SmartParts = new SmartPartCollection(this);
			EventTopics = new EventTopicCollection();
		}

		public WorkItem Parent { get; internal set; }
		public WorkItem RootWorkItem => Parent == null ? this : Parent.RootWorkItem;
		public ServiceCollection Services { get; }
		public CommandCollection Commands { get; }
		public State State { get; } = new State();
		public WorkspaceCollection Workspaces { get; }
		public WorkItemCollection WorkItems { get; }
		public ItemCollection Items { get; }
		public SmartPartCollection SmartParts { get; }
		public EventTopicCollection EventTopics { get; }

		internal object Build(object o)
		{
			if (o is Control c)
				AddWorkspaces(c);
			foreach (PropertyInfo p in o.GetType().GetProperties())
			{
				if (Attribute.IsDefined(p, typeof(ServiceDependencyAttribute)))
					p.SetValue(o, typeof(WorkItem).IsAssignableFrom(p.PropertyType) ? this : Services.Get(p.PropertyType), null);
				else if (Attribute.IsDefined(p, typeof(CreateNewAttribute)))
					p.SetValue(o, Items.Add(Activator.CreateInstance(p.PropertyType)), null);
			}
			EventTopicCollection topics = RootWorkItem.EventTopics;
			foreach (EventInfo ev in o.GetType().GetEvents())
			{
				EventPublicationAttribute a = (EventPublicationAttribute)Attribute.GetCustomAttribute(ev, typeof(EventPublicationAttribute));
				if (a == null)
					continue;
				EventTopic topic = topics[a.Topic];
				EventHandler h = (s, e) => topic.Fire(s, e, this, a.Scope);
				ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, h.Target, h.Method));
			}
			foreach (MethodInfo m in o.GetType().GetMethods())
			{
				EventSubscriptionAttribute s = (EventSubscriptionAttribute)Attribute.GetCustomAttribute(m, typeof(EventSubscriptionAttribute));
				if (s != null)
					topics[s.Topic].Add(o, m);
				CommandHandlerAttribute ch = (CommandHandlerAttribute)Attribute.GetCustomAttribute(m, typeof(CommandHandlerAttribute));
				if (ch != null)
					Commands[ch.Name].Handlers += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), o, m);
			}
			return o;
		}

		void AddWorkspaces(Control c)
		{
			foreach (Control k in c.Controls)
			{
				if (k is IWorkspace ws)
					Workspaces.Add(ws, k.Name);
				AddWorkspaces(k);
			}
		}
	}

	public class ServiceCollection
	{
		readonly WorkItem _wi;
		readonly Dictionary<Type, object> _map = new Dictionary<Type, object>();

		internal ServiceCollection(WorkItem wi)
		{
			_wi = wi;
		}

		public void Add<T>(T service) => Add(typeof(T), service);

		public void Add(Type t, object service) => _map[t] = service;

		public T Get<T>() => (T)Get(typeof(T));

		public object Get(Type t)
		{
			for (WorkItem w = _wi; w != null; w = w.Parent)
				if (w.Services._map.TryGetValue(t, out object s))
					return s;
			return null;
		}
	}

	public class CommandCollection
	{
		readonly Dictionary<string, Command> _map = new Dictionary<string, Command>();

		public Command this[string name]
		{
			get
			{
				if (!_map.TryGetValue(name, out Command c))
					_map[name] = c = new Command(name);
				return c;
			}
		}
	}

	public class State
	{
		readonly Dictionary<string, object> _map = new Dictionary<string, object>();

		public object this[string key]
		{
			get => _map.TryGetValue(key, out object v) ? v : null;
			set => _map[key] = value;
		}
	}

	public interface IWorkspace
	{
		void Show(object smartPart);
		void Close(object smartPart);
		object ActiveSmartPart { get; }
	}

	public class WorkspaceCollection
	{
		readonly WorkItem _wi;
		internal readonly Dictionary<string, IWorkspace> Map = new Dictionary<string, IWorkspace>();

		internal WorkspaceCollection(WorkItem wi)
		{
			_wi = wi;
		}

		public IWorkspace this[string name]
		{
			get
			{
				for (WorkItem w = _wi; w != null; w = w.Parent)
					if (w.Workspaces.Map.TryGetValue(name, out IWorkspace ws))
						return ws;
				return null;
			}
		}

		public void Add(IWorkspace ws, string name) => Map[name] = ws;
	}

	public class WorkItemCollection
	{
		readonly WorkItem _wi;
		readonly List<WorkItem> _list = new List<WorkItem>();

		internal WorkItemCollection(WorkItem wi)
		{
			_wi = wi;
		}

		/// <summary>
		/// The new child only gets its Parent set and is not built, so attributes on its own
		/// properties, events and methods are not processed here; CAB's AddNew runs the new work
		/// item through its builder.
		/// </summary>
		public T AddNew<T>() where T : WorkItem, new()
		{
			T w = new T { Parent = _wi };
			_list.Add(w);
			return w;
		}
	}

	public class ItemCollection
	{
		readonly WorkItem _wi;
		readonly List<object> _list = new List<object>();

		internal ItemCollection(WorkItem wi)
		{
			_wi = wi;
		}

		public T AddNew<T>() => (T)Add(Activator.CreateInstance(typeof(T)));

		public object Add(object item)
		{
			_list.Add(item);
			return _wi.Build(item);
		}
	}

	public class SmartPartCollection
	{
		readonly WorkItem _wi;
		readonly List<object> _list = new List<object>();

		internal SmartPartCollection(WorkItem wi)
		{
			_wi = wi;
		}

		public T AddNew<T>()
		{
			T o = _wi.Items.AddNew<T>();
			_list.Add(o);
			return o;
		}
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class ServiceDependencyAttribute : Attribute
	{
	}
}

namespace Microsoft.Practices.ObjectBuilder
{
	[AttributeUsage(AttributeTargets.Property)]
	public class CreateNewAttribute : Attribute
	{
	}
}

namespace Microsoft.Practices.CompositeUI.SmartParts
{
	[AttributeUsage(AttributeTargets.Class)]
	public class SmartPartAttribute : Attribute
	{
	}
}

namespace Microsoft.Practices.CompositeUI.Utility
{
	public static class Singleton<T> where T : new()
	{
		static T _instance;

		public static T Instance => _instance == null ? (_instance = new T()) : _instance;
	}
}
