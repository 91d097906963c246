// Stand-in for the framework's asynchronous operation.
using System;
using System.Collections;

namespace Cyrotor
{
	public class AsyncOperation : IAsyncOperation
	{
		private Action completed;

		private Action<Exception> failed;

		private Action cancelled;

		public AsyncOperation()
		{
			this.Status = AsyncStatus.Started;
		}

		public AsyncOperation(Exception exception)
		{
			this.Status = AsyncStatus.Exception;
			this.LastException = exception;
		}

		public AsyncStatus Status { get; protected set; }

		public Exception LastException { get; protected set; }

		public Exception Exception
		{
			get
			{
				return this.LastException;
			}
		}

		public bool IsDone
		{
			get
			{
				return this.Status != AsyncStatus.Started && this.Status != AsyncStatus.Pending;
			}
		}

		public bool IsSuccessful
		{
			get
			{
				return this.Status == AsyncStatus.Success;
			}
		}

		public static implicit operator AsyncOperation(UnityEngine.AsyncOperation operation)
		{
			if (operation == null)
			{
				return null;
			}

			var result = new AsyncOperation();
			operation.completed += engineOperation => result.Close();
			return result;
		}

		public static AsyncOperation Completed()
		{
			var operation = new AsyncOperation();
			operation.Close();
			return operation;
		}

		public IEnumerator DoWaitForCompletion()
		{
			while (!this.IsDone)
			{
				yield return null;
			}
		}

		public void WaitForCompletion()
		{
			while (!this.IsDone)
			{
				System.Threading.Thread.Sleep(1);
			}
		}

		public AsyncOperation UponCompletion(Action action)
		{
			if (this.Status == AsyncStatus.Success)
			{
				action?.Invoke();
			}
			else if (!this.IsDone)
			{
				this.completed += action;
			}
			return this;
		}

		public AsyncOperation UponException(Action<Exception> action)
		{
			if (this.Status == AsyncStatus.Exception)
			{
				action?.Invoke(this.LastException);
			}
			else if (!this.IsDone)
			{
				this.failed += action;
			}
			return this;
		}

		public AsyncOperation UponCancellation(Action action)
		{
			if (this.Status == AsyncStatus.Cancelled)
			{
				action?.Invoke();
			}
			else if (!this.IsDone)
			{
				this.cancelled += action;
			}
			return this;
		}

		public AsyncOperation UponCancel(Action action)
		{
			return this.UponCancellation(action);
		}

		public virtual void Cancel()
		{
			if (!this.IsDone)
			{
				this.Status = AsyncStatus.Cancelled;
				Action action = this.cancelled;
				this.ClearHandlers();
				action?.Invoke();
			}
		}

		public void Close()
		{
			if (!this.IsDone)
			{
				this.Status = AsyncStatus.Success;
				Action action = this.completed;
				this.ClearHandlers();
				action?.Invoke();
			}
		}

		public void Close(Exception exception)
		{
			if (exception == null)
			{
				this.Close();
				return;
			}
			if (!this.IsDone)
			{
				this.LastException = exception;
				this.Status = AsyncStatus.Exception;
				Action<Exception> action = this.failed;
				this.ClearHandlers();
				action?.Invoke(exception);
			}
		}

		protected void ClearHandlers()
		{
			this.completed = null;
			this.failed = null;
			this.cancelled = null;
		}
	}
}
