// Stand-in for the shell's presenter base class, constants base classes and player mode.
using System;
using Microsoft.Practices.CompositeUI;

namespace MamClient2.Infrastructure.Interface
{
	public abstract class Presenter<TView> : IDisposable
	{
		[ServiceDependency]
		public WorkItem WorkItem { get; set; }
		public TView View { get; set; }
		public bool IsViewReady { get; private set; }

		public virtual void OnViewReady()
		{
			IsViewReady = true;
		}

		protected void CloseView()
		{
			for (WorkItem w = WorkItem; w != null; w = w.Parent)
				foreach (IWorkspace ws in w.Workspaces.Map.Values)
					ws.Close(View);
		}

		protected void ShowViewInWorkspace<T>(string workspaceName)
		{
			T view = WorkItem.SmartParts.AddNew<T>();
			WorkItem.Workspaces[workspaceName].Show(view);
		}

		public virtual void Dispose()
		{
		}
	}

	public enum PlayerPartMode
	{
		Transparent,
		CatalogAvaiable
	}
}

namespace MamClient2.Infrastructure.Interface.Constants
{
	public class CommandNames
	{
	}

	public class EventTopicNames
	{
	}

	public class StateNames
	{
	}

	public class WorkspaceNames
	{
	}
}
