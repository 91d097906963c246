// Stand-in for the game's terrain renderer TerrainDebuggingService.
namespace Cyrotor.Mercury.Terrain
{
	public class TerrainDebuggingService
	{
	}
}
