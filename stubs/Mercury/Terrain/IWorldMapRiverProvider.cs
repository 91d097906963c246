// Stand-in for the game's terrain renderer IWorldMapRiverProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapRiverProvider
	{
	}
}
