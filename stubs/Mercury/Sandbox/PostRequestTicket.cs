// Stand-in for the game's ticket of a request posted to the sandbox.
namespace Cyrotor.Mercury.Sandbox
{
	using System;
	using Cyrotor.Mercury.Interop;

	public partial class PostRequestTicket : PostTicket
	{
		public PostRequestTicket(Request request) : base(request)
		{
		}

		public PostRequestTicket UponCompletion(Action action)
		{
			this.AddCompletion(action);
			return this;
		}

		public PostRequestTicket UponCompletionWithParam(Action<IBillet> action)
		{
			this.AddCompletionWithParam(action);
			return this;
		}

		public PostRequestTicket UponException(Action<Exception> action)
		{
			this.AddException(action);
			return this;
		}

		public PostRequestTicket UponCancel(Action action)
		{
			this.AddCancel(action);
			return this;
		}
	}
}
