// Stand-in for the game AI's view of a unit spawn position of a settlement.
namespace Cyrotor.Mercury.Interop.AI.Data
{
	public struct UnitSpawnPosition
	{
		public Cyrotor.Mercury.WorldPosition Position;
	}
}
