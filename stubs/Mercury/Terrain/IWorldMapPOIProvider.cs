// Stand-in for the game's terrain renderer IWorldMapPOIProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapPOIProvider
	{
		int GetPOIIndex(OffsetCoords offsetCoords);
		string[] GetPOINames();
	}
}
