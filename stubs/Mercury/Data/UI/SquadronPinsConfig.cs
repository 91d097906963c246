// Stand-in for the game's data SquadronPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class SquadronPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			ShowBottomGroup = 1,
			ShowStrengthOrnament = 2,
		}

		public Cyrotor.Mercury.Data.UI.SquadronPinsConfig.Flags ConfigFlags;
	}
}
