// Stand-in for the game's scenario settings of technologies.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class TechnologySettings
	{
		public bool EnableTechnology = true;

		public bool IsTechnologyValid(StaticString technologyName)
		{
			return this.EnableTechnology;
		}
	}
}
