// Stand-in for the game AI's view of the game; it holds what the AI (or a test) fills in and starts empty.
using Cyrotor.Mercury.Interop.AI.Entities;

namespace Cyrotor.Mercury.Interop.AI.Snapshots
{
	public static class Game
	{
		public static Empire[] MajorEmpires = new Empire[0];
	}
}
