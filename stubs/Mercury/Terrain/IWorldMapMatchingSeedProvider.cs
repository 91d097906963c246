// Stand-in for the game's terrain renderer IWorldMapMatchingSeedProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapMatchingSeedProvider
	{
	}
}
