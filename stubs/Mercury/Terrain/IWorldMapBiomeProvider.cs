// Stand-in for the game's terrain renderer IWorldMapBiomeProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapBiomeProvider
	{
		int GetBiomeIndex(Cyrotor.Hexagon.OffsetCoords arg0);
	}
}
