// Stand-in for the game's ticket that tracks a billet posted to the sandbox until a caller completes, fails or cancels it.
namespace Cyrotor.Mercury.Sandbox
{
	using System;
	using System.Collections;
	using Cyrotor.Mercury.Interop;

	public abstract partial class PostTicket
	{
		private Action onCompletion;

		private Action<IBillet> onCompletionWithParam;

		private Action<Exception> onException;

		private Action onCancel;

		private Cyrotor.AsyncOperation asyncOperation;

		protected PostTicket(IBillet billet)
		{
			this.Billet = billet;
			this.Status = AsyncStatus.Pending;
		}

		public IBillet Billet { get; private set; }

		public AsyncStatus Status { get; private set; }

		public Exception Exception { get; private set; }

		public bool IsDone
		{
			get
			{
				return this.Status == AsyncStatus.Completed || this.Status == AsyncStatus.Faulted || this.Status == AsyncStatus.Cancelled;
			}
		}

		public bool IsSuccessful
		{
			get
			{
				return this.Status == AsyncStatus.Completed;
			}
		}

		public void Complete()
		{
			this.Status = AsyncStatus.Completed;
			this.onCompletion?.Invoke();
			this.onCompletionWithParam?.Invoke(this.Billet);
		}

		public void Fail(Exception exception)
		{
			this.Exception = exception;
			this.Status = AsyncStatus.Faulted;
			this.onException?.Invoke(exception);
		}

		public void Cancel()
		{
			if (this.IsDone)
			{
				return;
			}

			this.Status = AsyncStatus.Cancelled;
			this.onCancel?.Invoke();
		}

		public static explicit operator Cyrotor.AsyncOperation(PostTicket ticket)
		{
			if (ticket == null)
			{
				return null;
			}
			if (ticket.asyncOperation == null)
			{
				Cyrotor.AsyncOperation operation = new Cyrotor.AsyncOperation();
				ticket.asyncOperation = operation;
				if (ticket.Status == AsyncStatus.Completed)
				{
					operation.Close();
				}
				else if (ticket.Status == AsyncStatus.Faulted)
				{
					operation.Close(ticket.Exception);
				}
				else if (ticket.Status == AsyncStatus.Cancelled)
				{
					operation.Cancel();
				}
				else
				{
					ticket.onCompletion += operation.Close;
					ticket.onException += operation.Close;
					ticket.onCancel += operation.Cancel;
				}
			}
			return ticket.asyncOperation;
		}

		public IEnumerator DoWaitForCompletion()
		{
			while (!this.IsDone)
			{
				yield return null;
			}
		}

		protected void AddCompletion(Action action)
		{
			this.onCompletion += action;
			if (this.Status == AsyncStatus.Completed)
			{
				action?.Invoke();
			}
		}

		protected void AddCompletionWithParam(Action<IBillet> action)
		{
			this.onCompletionWithParam += action;
			if (this.Status == AsyncStatus.Completed)
			{
				action?.Invoke(this.Billet);
			}
		}

		protected void AddException(Action<Exception> action)
		{
			this.onException += action;
		}

		protected void AddCancel(Action action)
		{
			this.onCancel += action;
		}
	}
}
