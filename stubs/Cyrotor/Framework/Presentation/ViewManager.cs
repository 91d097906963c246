// Stand-in for the framework's view manager: switches between the views found in its hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Framework.Presentation
{
	public class ViewManager : Manager, IViewService
	{
		private readonly Queue<KeyValuePair<string, object[]>> pendingChanges = new Queue<KeyValuePair<string, object[]>>();

		private bool isChanging;

		public event EventHandler<ViewChangeEventArgs> ViewChange;

		public IView View { get; private set; }

		public bool PostViewChange(string viewName, params object[] parameters)
		{
			if (!this.isChanging && this.pendingChanges.Count == 0 && this.View != null && string.Equals(this.View.Name, viewName, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			this.pendingChanges.Enqueue(new KeyValuePair<string, object[]>(viewName, parameters ?? new object[0]));
			return true;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IViewService>(this);
			yield return base.DoBindServices();
		}

		protected virtual void Update()
		{
			if (!this.isChanging && this.pendingChanges.Count > 0)
			{
				KeyValuePair<string, object[]> change = this.pendingChanges.Dequeue();
				this.isChanging = true;
				UnityCoroutine.StartCoroutine(this, this.DoChangeView, change.Key, change.Value, this.ChangeView_Exception);
			}
		}

		private IView FindView(string viewName)
		{
			foreach (View view in this.GetComponentsInChildren<View>(true))
			{
				if (string.Equals(view.Name, viewName, StringComparison.OrdinalIgnoreCase))
				{
					return view;
				}
			}
			return null;
		}

		private IEnumerator DoChangeView(string viewName, object[] parameters)
		{
			IView next = this.FindView(viewName);
			if (next == null)
			{
				Diagnostics.LogError("The view '{0}' does not exist.", viewName);
				this.isChanging = false;
				yield break;
			}
			IView previous = this.View;
			if (previous != null && previous != next)
			{
				if (previous.TryCancel(next))
				{
					this.isChanging = false;
					yield break;
				}
				yield return previous.DoFocus(false);
				yield return previous.DoActivate(false);
			}
			this.View = next;
			if (previous != next)
			{
				yield return next.DoActivate(true, parameters);
			}
			yield return next.DoFocus(true);
			this.isChanging = false;
			this.ViewChange?.Invoke(this, new ViewChangeEventArgs(next, previous));
		}

		private void ChangeView_Exception(object sender, CoroutineExceptionEventArgs e)
		{
			this.isChanging = false;
			Diagnostics.LogException(e.Exception);
		}
	}
}
