// Stand-in for the game's data NeighbourDirection.
namespace Cyrotor.Mercury.Data.World
{
	public enum NeighbourDirection
	{
		None = 0,
		Invalid = 1,
	}
}
