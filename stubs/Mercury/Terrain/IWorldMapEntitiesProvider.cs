// Stand-in for the game's terrain renderer IWorldMapEntitiesProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapEntitiesProvider
	{
		int GetMaxPlayablePlayerCount();
	}
}
