// Stand-in for the game's data CityPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class CityPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			ConstructionVisible = 1,
			DetailVisible = 2,
			ShowDetailCapsules = 4,
		}

		public Cyrotor.Mercury.Data.UI.CityPinsConfig.Flags ConfigFlags;
	}
}
