// Stand-in for the game's data WorldMapEntitiesProvider.
namespace Cyrotor.Mercury.Data.World
{
	public class WorldMapEntitiesProvider : Cyrotor.Mercury.Terrain.IWorldMapEntitiesProvider
	{
		public int GetMaxPlayablePlayerCount()
		{
			return default;
		}
	}
}
