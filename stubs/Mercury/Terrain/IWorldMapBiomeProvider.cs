// Stand-in for the game's terrain renderer IWorldMapBiomeProvider.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapBiomeProvider
	{
		int GetBiomeIndex(OffsetCoords offsetCoords);

		string[] GetBiomeNames();
	}
}
