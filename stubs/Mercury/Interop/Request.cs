// Stand-in for the game's base of the requests sent to the sandbox: a new request's arrays and lists are empty until the simulation answers.
namespace Cyrotor.Mercury.Interop
{
	public abstract partial class Request : IBillet
	{
		protected Request()
		{
			Snapshot.Blank(this);
		}

		public uint TicketNumber { get; set; }
	}
}
