// Stand-in for the game's scenario settings of factions.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class FactionSettings
	{
		public bool EnableFactionUpgrade = true;

		public bool EnableAffinities = true;

		public bool IsFactionValid(FactionDefinition factionDefinition)
		{
			return factionDefinition != null;
		}
	}
}
