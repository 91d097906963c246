// Stand-in for the game's billet: what a ticket carries to the sandbox (an order or a request).
namespace Cyrotor.Mercury.Interop
{
	public partial interface IBillet
	{
		uint TicketNumber { get; set; }
	}
}
