// Stand-in for the game's data PathfindingFlags.
namespace Cyrotor.Mercury.Data.World
{
	[System.Flags]
	public enum PathfindingFlags
	{
		None = 0,
	}
}
