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

		public static readonly Dictionary<Order, int> OrderEmpireIndexes = new Dictionary<Order, int>();

		private static uint lastTicketNumber;

		public static void PostOrder(Order order)
		{
			order.TicketNumber = ++SandboxManager.lastTicketNumber;
			SandboxManager.PostedOrders.Enqueue(order);
		}

		public static void PostOrder(Order order, int empireIndex)
		{
			SandboxManager.PostOrder(order);
			SandboxManager.OrderEmpireIndexes[order] = empireIndex;
		}

		public static PostOrderTicket PostAndTrackOrder(Order order, int empireIndex)
		{
			PostOrderTicket ticket = SandboxManager.PostAndTrackOrder(order);
			SandboxManager.OrderEmpireIndexes[order] = empireIndex;
			return ticket;
		}

		public static PostOrderTicket PostAndTrackOrder(Order order)
		{
			order.TicketNumber = ++SandboxManager.lastTicketNumber;
			SandboxManager.PostedOrders.Enqueue(order);
			PostOrderTicket ticket = new PostOrderTicket(order);
			SandboxManager.OrderTickets.Add(ticket);
			return ticket;
		}

		public static void PostRequest(Request request)
		{
			request.TicketNumber = ++SandboxManager.lastTicketNumber;
			SandboxManager.PostedRequests.Enqueue(request);
		}

		public static PostRequestTicket PostAndTrackRequest(Request request)
		{
			request.TicketNumber = ++SandboxManager.lastTicketNumber;
			SandboxManager.PostedRequests.Enqueue(request);
			PostRequestTicket ticket = new PostRequestTicket(request);
			SandboxManager.RequestTickets.Add(ticket);
			return ticket;
		}
	}
}
