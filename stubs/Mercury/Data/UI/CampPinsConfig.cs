// Stand-in for the game's data CampPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class CampPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			Docket = 1,
		}

		public Cyrotor.Mercury.Data.UI.CampPinsConfig.Flags ConfigFlags;
	}
}
