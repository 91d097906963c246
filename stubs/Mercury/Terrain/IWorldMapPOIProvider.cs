// Stand-in for the terrain renderer's contract of a provider of points of interest.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapPOIProvider
	{
		string[] GetPOINames();

		int GetPOIIndex(OffsetCoords offsetCoords);
	}
}
