// Stand-in for the game's data SettlementPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class SettlementPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			ShowDetailsPopulation = 1 << 0,
			ShowDetailsFortification = 1 << 1,
		}

		public static bool ContainsFlags(Cyrotor.Mercury.Data.UI.SettlementPinsConfig.Flags arg0, Cyrotor.Mercury.Data.UI.SettlementPinsConfig.Flags arg1)
		{
			return default;
		}
	}
}
