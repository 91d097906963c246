// Stand-in for the game's interop timer read off snapshots (turn timer, battle report).
namespace Cyrotor.Mercury.Interop
{
	public struct SandboxTimer
	{
		public int ElapsedSeconds;

		public double ElapsedMilliseconds;
	}
}
