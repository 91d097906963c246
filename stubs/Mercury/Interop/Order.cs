// Stand-in for the game's base of the orders sent to the sandbox.
namespace Cyrotor.Mercury.Interop
{
	public abstract partial class Order : IBillet
	{
		public uint TicketNumber { get; set; }
	}
}
