// Stand-in for the game's terrain renderer HexagonMath.
namespace Cyrotor.Mercury.Terrain
{
	public class HexagonMath
	{
	}
}
