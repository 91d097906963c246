// Stand-in for the game's terrain renderer TerrainLabel.
namespace Cyrotor.Mercury.Terrain
{
	public struct TerrainLabel
	{
	}
}
