// Stand-in for the game's base of the requests sent to the sandbox.
namespace Cyrotor.Mercury.Interop
{
	public abstract partial class Request : IBillet
	{
		public uint TicketNumber { get; set; }
	}
}
