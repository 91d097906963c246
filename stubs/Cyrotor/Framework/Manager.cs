// Stand-in for the framework's manager component: its start binds its services once the manager's own start work is done.
using System;
using System.Collections;

namespace Cyrotor.Framework
{
	public class Manager : Behaviour
	{
		public event EventHandler<EventArgs> ManagerStarted;

		public bool IsStarted { get; private set; }

		public bool IsStarting { get; private set; }

		public bool HasBoundServices { get; private set; }

		public long LastErrorCode { get; private set; }

		public string LastErrorMessage { get; private set; }

		public virtual bool SupportsEditAndContinue()
		{
			return false;
		}

		public virtual IEnumerator DoStart()
		{
			yield return this.DoBindServices();
			this.HasBoundServices = true;
		}

		public virtual IEnumerator DoShutdown()
		{
			this.IsStarted = false;
			yield break;
		}

		internal IEnumerator DoStartManager()
		{
			this.IsStarting = true;
			yield return this.DoStart();
			this.IsStarting = false;
			this.IsStarted = true;
			this.OnManagerStarted(EventArgs.Empty);
		}

		protected virtual IEnumerator DoBindServices()
		{
			yield break;
		}

		protected virtual void OnManagerStarted(EventArgs e)
		{
			this.ManagerStarted?.Invoke(this, e);
		}

		protected AsyncOperation StartAsyncOperation<T>(Func<T, IEnumerator> function, T parameter)
		{
			var operation = new AsyncOperation();
			UnityCoroutine.StartCoroutine(this, Manager.DoRunAsyncOperation(function(parameter), operation), (sender, e) => operation.Close(e.Exception));
			return operation;
		}

		private static IEnumerator DoRunAsyncOperation(IEnumerator enumerator, AsyncOperation operation)
		{
			yield return enumerator;
			operation.Close();
		}

		protected void SetLastError(long code, string message)
		{
			this.LastErrorCode = code;
			this.LastErrorMessage = message;
		}

		protected void SetLastError(long code, string format, params object[] arguments)
		{
			this.SetLastError(code, string.Format(format, arguments));
		}
	}
}
