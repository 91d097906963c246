// Stand-in for the game's interop types ResourceAccessBreakdownEvaluation.SettlementSource and .TradeSource.
namespace Cyrotor.Mercury.Interop
{
	public partial struct ResourceAccessBreakdownEvaluation
	{
		public struct SettlementSource
		{
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGuid;

			public int Value;
		}

		public struct TradeSource
		{
			public int EmpireIndex;

			public int Value;
		}
	}
}
