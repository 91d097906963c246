// Stand-in for the game's data BattlePinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class BattlePinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
		}
	}
}
