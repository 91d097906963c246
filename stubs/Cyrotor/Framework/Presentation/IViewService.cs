// Stand-in for the framework's view service.
using System;

namespace Cyrotor.Framework.Presentation
{
	public interface IViewService : IService
	{
		event EventHandler<ViewChangeEventArgs> ViewChange;

		IView View { get; }

		bool PostViewChange(string viewName, params object[] parameters);
	}

	public class ViewChangeEventArgs : EventArgs
	{
		public ViewChangeEventArgs(IView view, IView previousView)
		{
			this.View = view;
			this.PreviousView = previousView;
		}

		public IView View { get; }

		public IView PreviousView { get; }
	}
}
