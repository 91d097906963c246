// Stand-in for the game's interop type OrderTicket.
namespace Cyrotor.Mercury.Interop
{
	public partial class OrderTicket
	{
		private readonly Cyrotor.Mercury.Sandbox.PostOrderTicket postOrderTicket;

		public OrderTicket()
		{
		}

		public OrderTicket(Cyrotor.Mercury.Sandbox.PostOrderTicket postOrderTicket)
		{
			this.postOrderTicket = postOrderTicket;
		}

		public static implicit operator OrderTicket(Cyrotor.Mercury.Sandbox.PostOrderTicket postOrderTicket)
		{
			return postOrderTicket == null ? null : new OrderTicket(postOrderTicket);
		}

		public void UponCompletion(System.Action arg0)
		{
			this.postOrderTicket?.UponCompletion(arg0);
		}
	}
}
