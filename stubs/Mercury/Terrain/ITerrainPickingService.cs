// Stand-in for the game's terrain renderer ITerrainPickingService.
namespace Cyrotor.Mercury.Terrain
{
	public interface ITerrainPickingService
	{
	}
}
