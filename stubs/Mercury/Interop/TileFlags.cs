// Stand-in for the game's interop flags TileFlags of a path step.
namespace Cyrotor.Mercury.Interop
{
	[System.Flags]
	public enum TileFlags
	{
		None = 0,
		Walkable = 1 << 0
	}
}
