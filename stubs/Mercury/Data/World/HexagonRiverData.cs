// Stand-in for the game's data HexagonRiverData.
namespace Cyrotor.Mercury.Data.World
{
	public struct HexagonRiverData
	{
		public byte Distance;
		public Cyrotor.Mercury.Data.World.NeighbourDirection Downstream;
		public byte Index;
		public bool IsARiver;
		public static Cyrotor.Mercury.Data.World.HexagonRiverData DefaultValue;
	}
}
