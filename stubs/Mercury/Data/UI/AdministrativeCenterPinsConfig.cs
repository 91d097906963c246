// Stand-in for the game's data AdministrativeCenterPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class AdministrativeCenterPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
			CultureConversionButton = 1,
			DetachTerritoryButton = 2,
			Details = 4,
			TerritoryName = 8,
		}

		public Cyrotor.Mercury.Data.UI.AdministrativeCenterPinsConfig.Flags ConfigFlags;
	}
}
