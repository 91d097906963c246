// Stand-in for the game's data BombardmentPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class BombardmentPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			SelectionMode = 1,
			ShouldShowLine = 2,
		}

		public Cyrotor.Mercury.Data.UI.BombardmentPinsConfig.Flags ConfigFlags;

		public static bool ContainsFlags(Cyrotor.Mercury.Data.UI.BombardmentPinsConfig.Flags arg0, Cyrotor.Mercury.Data.UI.BombardmentPinsConfig.Flags arg1)
		{
			return (arg0 & arg1) == arg1;
		}
	}
}
