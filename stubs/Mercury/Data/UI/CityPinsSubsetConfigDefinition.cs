// Stand-in for the game's data CityPinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class CityPinsSubsetConfigDefinition : Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition
	{
		public dynamic MyCitiesFlags;
		public dynamic TheirCitiesFlags;
	}
}
