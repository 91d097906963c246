// Stand-in for the game's data IWorldMapRoadProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapRoadProvider
	{
	}
}
