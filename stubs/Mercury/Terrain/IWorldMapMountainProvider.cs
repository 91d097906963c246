// Stand-in for the game's terrain renderer IWorldMapMountainProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapMountainProvider
	{
	}
}
