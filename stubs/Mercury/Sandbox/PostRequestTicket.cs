// Stand-in for the game's ticket that tracks a request posted to the sandbox until a caller completes it.
namespace Cyrotor.Mercury.Sandbox
{
	using System;
	using Cyrotor.Mercury.Interop;

	public partial class PostRequestTicket
	{
		private Action onCompletion;

		private Action<PostRequestTicket> onCompletionWithParam;

		public PostRequestTicket(Request request)
		{
			this.Billet = request;
		}

		public object Billet { get; private set; }

		public bool IsCompleted { get; private set; }

		public Exception Exception { get; private set; }

		public PostRequestTicket UponCompletion(Action action)
		{
			this.onCompletion += action;
			return this;
		}

		public PostRequestTicket UponCompletionWithParam(Action<PostRequestTicket> action)
		{
			this.onCompletionWithParam += action;
			return this;
		}

		public void Complete()
		{
			this.IsCompleted = true;
			this.onCompletion?.Invoke();
			this.onCompletionWithParam?.Invoke(this);
		}
	}
}
