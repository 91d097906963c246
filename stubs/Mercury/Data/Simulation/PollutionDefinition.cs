// Stand-in for the game's data PollutionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class PollutionDefinition : OdinDatatableElement
	{
		public struct AtmospherePollutionLevel
		{
			public Cyrotor.Framework.DatatableElementReference Status;
		}

		public AtmospherePollutionLevel[] AtmospherePollution;
		public Cyrotor.FixedPoint[] TerritoryPollutionLevelThresholds;
	}
}
