// Stand-in for the game's data PollutionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class PollutionDefinition : OdinDatatableElement
	{
		public dynamic AtmospherePollution;
		public Cyrotor.FixedPoint[] TerritoryPollutionLevelThresholds;
	}
}
