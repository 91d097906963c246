// Stand-in for the game's scenario settings of culture.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class CultureSettings
	{
		public bool EnableCulturePropagation = true;
	}
}
