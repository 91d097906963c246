// Stand-in for the game's data ArmyPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class ArmyPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
		}

		public Cyrotor.Mercury.Data.UI.ArmyPinsConfig.Flags ConfigFlags;
	}
}
