// Stand-in for the game's terrain renderer IWorldMapPOIProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapPOIProvider
	{
	}
}
