// Stand-in for the game's data BombardmentPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class BombardmentPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
		public enum Flags
		{
			None = 0,
			SelectionMode = 1,
			ShouldShowLine = 2,
		}

		public dynamic ConfigFlags;

		public static bool ContainsFlags(object arg0, object arg1)
		{
			return default;
		}
	}
}
