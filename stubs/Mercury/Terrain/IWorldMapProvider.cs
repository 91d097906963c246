// Stand-in for the game's terrain renderer IWorldMapProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapProvider
	{
	}
}
