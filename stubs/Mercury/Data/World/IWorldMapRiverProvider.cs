// Stand-in for the game's data IWorldMapRiverProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapRiverProvider
	{
	}
}
