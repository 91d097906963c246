// Stand-in for the game AI's view of a settlement.
namespace Cyrotor.Mercury.Interop.AI.Entities
{
	public class Settlement
	{
		public Empire Empire;

		public District[] Districts;

		public Cyrotor.Mercury.Interop.AI.Data.UnitSpawnPosition[] UnitSpawnPositions = new Cyrotor.Mercury.Interop.AI.Data.UnitSpawnPosition[0];
	}
}
