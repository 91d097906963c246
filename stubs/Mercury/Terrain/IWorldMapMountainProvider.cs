// Stand-in for the game's terrain renderer IWorldMapMountainProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapMountainProvider
	{
		bool GetIsAMountain(OffsetCoords offsetCoords);
	}
}
