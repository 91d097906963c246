// Stand-in for the game's data CityPinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class CityPinsSubsetConfigDefinition : Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition
	{
		public Cyrotor.Mercury.Data.UI.CityPinsConfig.Flags MyCitiesFlags;
		public Cyrotor.Mercury.Data.UI.CityPinsConfig.Flags TheirCitiesFlags;
	}
}
