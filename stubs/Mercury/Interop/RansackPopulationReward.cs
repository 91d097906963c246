// Stand-in for the game's interop population reward of a ransack.
namespace Cyrotor.Mercury.Interop
{
	public struct RansackPopulationReward
	{
		public Cyrotor.FixedPoint Value;
	}

	public struct RansackPopulationRewardEstimation
	{
		public Cyrotor.Mercury.Interop.RansackRewardEstimation ResourceEstimation;
	}

	public struct RansackAffectedTradeRoute
	{
		public int TradeRoadInfoPoolAllocationIndex;

		public int DestinationEmpireIndex;
	}
}
