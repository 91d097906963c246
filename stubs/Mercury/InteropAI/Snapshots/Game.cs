// Stand-in for the game AI's snapshot of the game: a holder the program or a test fills.
using Cyrotor.Mercury.Interop.AI.Entities;

namespace Cyrotor.Mercury.Interop.AI.Snapshots
{
	public static class Game
	{
		public static Empire[] MajorEmpires = new Empire[0];
	}
}
