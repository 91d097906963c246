// Stand-in for the game's data BattlePinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class BattlePinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			AnimateCompagnonLabelShow = 1,
			AnimateStrengthGaugeReduce = 2,
			DrawBattleLine = 4,
			Line = 8,
			TellMeWhy = 16,
		}

		public Cyrotor.Mercury.Data.UI.BattlePinsConfig.Flags ConfigFlags;

		public static bool ContainsFlags(Cyrotor.Mercury.Data.UI.BattlePinsConfig.Flags arg0, Cyrotor.Mercury.Data.UI.BattlePinsConfig.Flags arg1)
		{
			return (arg0 & arg1) == arg1;
		}
	}
}
