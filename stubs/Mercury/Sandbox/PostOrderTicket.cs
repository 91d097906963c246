// Stand-in for the game's ticket that tracks an order posted to the sandbox until a caller completes it.
namespace Cyrotor.Mercury.Sandbox
{
	using System;
	using Cyrotor.Mercury.Interop;

	public partial class PostOrderTicket
	{
		private Action onCompletion;

		private Action<PostOrderTicket> onCompletionWithParam;

		public PostOrderTicket(Order order)
		{
			this.Billet = order;
		}

		public object Billet { get; private set; }

		public bool IsCompleted { get; private set; }

		public Exception Exception { get; private set; }

		public PostOrderTicket UponCompletion(Action action)
		{
			this.onCompletion += action;
			return this;
		}

		public PostOrderTicket UponCompletionWithParam(Action<PostOrderTicket> action)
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
