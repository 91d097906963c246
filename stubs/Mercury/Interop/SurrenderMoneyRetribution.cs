// Stand-in for the game's interop type SurrenderMoneyRetribution.
namespace Cyrotor.Mercury.Interop
{
	public struct SurrenderMoneyRetribution
	{
		public bool IsIncluded;

		public int NumberOfRetribution;

		public Cyrotor.FixedPoint MoneyGainPerRetribution;

		public Cyrotor.FixedPoint WarMoralCostPerRetribution;
	}
}
