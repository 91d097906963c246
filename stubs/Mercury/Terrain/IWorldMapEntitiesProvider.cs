// Stand-in for the game's terrain renderer IWorldMapEntitiesProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapEntitiesProvider
	{
	}
}
