// Stand-in for the game's data IWorldMapLandmarkProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapLandmarkProvider
	{
	}
}
