// Stand-in for the game's data ArmyPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class ArmyPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			BottomGroup = 1,
			CombatStrength = 2,
			CutForest = 4,
			ShowStrengthOrnament = 8,
		}

		public Cyrotor.Mercury.Data.UI.ArmyPinsConfig.Flags ConfigFlags;
	}
}
