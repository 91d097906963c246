// Stand-in for the game's data UnitSpawnPointPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class UnitSpawnPointPinsConfig : PinsConfig
	{
		public enum Flags
		{
			None = 0,
			ShowLine = 1,
			Minimize = 2,
		}

		public Flags ConfigFlags;

		public static bool ContainsFlags(object arg0, object arg1)
		{
			return default;
		}
	}
}
