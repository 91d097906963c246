// Stand-in for the game's scenario settings of world deeds.
namespace Cyrotor.Mercury.Data.Scenario
{
	public class WorldDeedSettings
	{
		public bool EnableWorldDeeds = true;

		public bool IsWorldDeedValid(StaticString competitiveDeedName)
		{
			return this.EnableWorldDeeds;
		}
	}
}
