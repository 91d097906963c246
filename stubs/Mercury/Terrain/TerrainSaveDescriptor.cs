// Stand-in for the game's terrain renderer TerrainSaveDescriptor.
namespace Cyrotor.Mercury.Terrain
{
	public struct TerrainSaveDescriptor
	{
	}
}
