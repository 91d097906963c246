// Stand-in for the game's sandbox manager: orders and requests posted to it are queued where a caller can read them back.
namespace Cyrotor.Mercury.Sandbox
{
	using System.Collections.Generic;
	using Cyrotor.Mercury.Interop;

	public static partial class SandboxManager
	{
		public static readonly Queue<Order> PostedOrders = new Queue<Order>();

		public static readonly Queue<Request> PostedRequests = new Queue<Request>();

		public static readonly List<PostOrderTicket> OrderTickets = new List<PostOrderTicket>();

		public static readonly List<PostRequestTicket> RequestTickets = new List<PostRequestTicket>();

		public static void PostOrder(Order order)
		{
			SandboxManager.PostedOrders.Enqueue(order);
		}

		public static PostOrderTicket PostAndTrackOrder(Order order)
		{
			SandboxManager.PostedOrders.Enqueue(order);
			PostOrderTicket ticket = new PostOrderTicket(order);
			SandboxManager.OrderTickets.Add(ticket);
			return ticket;
		}

		public static void PostRequest(Request request)
		{
			SandboxManager.PostedRequests.Enqueue(request);
		}

		public static PostRequestTicket PostAndTrackRequest(Request request)
		{
			SandboxManager.PostedRequests.Enqueue(request);
			PostRequestTicket ticket = new PostRequestTicket(request);
			SandboxManager.RequestTickets.Add(ticket);
			return ticket;
		}
	}
}
