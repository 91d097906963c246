// Stand-in for the game's terrain renderer IWorldMapTerrainTypeProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapTerrainTypeProvider
	{
	}
}
