// Stand-in for the game's data IWorldMapMountainProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapMountainProvider
	{
	}
}
