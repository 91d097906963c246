// Stand-in for the game's data MinorCityPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class MinorCityPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			ShowDetailCapsules = 1,
			ShowDocket = 2,
		}

		public Cyrotor.Mercury.Data.UI.MinorCityPinsConfig.Flags ConfigFlags;
	}
}
