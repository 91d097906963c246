// Stand-in for the game's data LandmarkTypes.
namespace Cyrotor.Mercury.Data.World
{
	public enum LandmarkTypes
	{
		None = 0,
		Tile = 1,
		Edge = 2,
		Vertex = 3,
	}
}
