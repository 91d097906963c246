// Stand-in for the game's terrain renderer IWorldMapBiomeProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapBiomeProvider
	{
		int GetBiomeIndex(OffsetCoords offsetCoords);

		string[] GetBiomeNames();
	}
}
