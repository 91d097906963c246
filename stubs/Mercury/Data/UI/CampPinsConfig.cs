// Stand-in for the game's data CampPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class CampPinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
		}
	}
}
