// Stand-in for the game's data HexagonRiverData.
namespace Cyrotor.Mercury.Data.World
{
	public struct HexagonRiverData
	{
	}
}
