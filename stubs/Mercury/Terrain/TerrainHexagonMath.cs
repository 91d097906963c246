// Stand-in for the game's terrain renderer TerrainHexagonMath.
namespace Cyrotor.Mercury.Terrain
{
	public class TerrainHexagonMath
	{
	}
}
