// Stand-in for the terrain renderer's contract of a provider of the map's entities (spawn points).
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapEntitiesProvider
	{
		int GetMaxPlayablePlayerCount();
	}
}
