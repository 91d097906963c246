// Stand-in for the game's data HexagonNaturalWonderData.
namespace Cyrotor.Mercury.Data.World
{
	public struct HexagonNaturalWonderData
	{
		public bool IsANaturalWonder;
		public Cyrotor.Mercury.Data.World.NeighbourDirection LocalPosition;
		public byte NaturalWonderIndex;
	}
}
