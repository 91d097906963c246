// Stand-in for the game's data SimulationEventEffect_ForceCivicChoice.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ForceCivicChoice : SimulationEventEffect
	{
		public DatatableElementReference CivicDefinition;
		public int ChoiceIndex;
	}
}
