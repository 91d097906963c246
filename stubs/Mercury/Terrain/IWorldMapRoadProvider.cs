// Stand-in for the game's terrain renderer IWorldMapRoadProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapRoadProvider
	{
	}
}
