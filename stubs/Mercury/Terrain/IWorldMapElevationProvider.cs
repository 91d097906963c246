// Stand-in for the game's terrain renderer IWorldMapElevationProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapElevationProvider
	{
		int GetElevation(OffsetCoords offsetCoords);
	}
}
