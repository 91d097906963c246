// Stand-in for the game's terrain renderer IWorldMapLandmarkProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapLandmarkProvider
	{
	}
}
