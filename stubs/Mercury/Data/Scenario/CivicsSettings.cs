// Stand-in for the game's scenario settings of civics.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class CivicsSettings
	{
		public bool EnableCivics = true;

		public bool IsCivicsValid(CivicDefinition civicDefinition)
		{
			return this.EnableCivics && civicDefinition != null;
		}
	}
}
