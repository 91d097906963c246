// Stand-in for the terrain renderer's contract of a provider of mountains.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapMountainProvider
	{
		bool GetIsAMountain(OffsetCoords offsetCoords);
	}
}
