// Stand-in for the game's terrain renderer IWorldMapRoadProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapRoadProvider
	{
	}
}
