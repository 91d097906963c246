// Stand-in for the game's data IWorldMapMatchingSeedProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapMatchingSeedProvider
	{
	}
}
