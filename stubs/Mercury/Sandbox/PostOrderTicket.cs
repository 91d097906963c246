// Stand-in for the game's ticket of an order posted to the sandbox.
namespace Cyrotor.Mercury.Sandbox
{
	using System;
	using Cyrotor.Mercury.Interop;

	public partial class PostOrderTicket : PostTicket, SafeOptionalAsyncOperation<PostOrderRequest, PostOrderTicket>
	{
		public PostOrderTicket(Order order) : base(order)
		{
		}

		public PostOrderResponse Result { get; set; }

		public PostOrderTicket UponCompletion(Action action)
		{
			this.AddCompletion(action);
			return this;
		}

		public PostOrderTicket UponCompletionWithParam(Action<IBillet> action)
		{
			this.AddCompletionWithParam(action);
			return this;
		}

		public PostOrderTicket UponException(Action<Exception> action)
		{
			this.AddException(action);
			return this;
		}

		public PostOrderTicket UponCancel(Action action)
		{
			this.AddCancel(action);
			return this;
		}
	}
}
