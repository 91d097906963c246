// Stand-in for the game's data IWorldMapEntitiesProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapEntitiesProvider
	{
	}
}
