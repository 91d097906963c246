// Stand-in for the game's data SimulationEventEffect_UnlockTechnology.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockTechnology : SimulationEventEffect
	{
		public DatatableElementReference TechnologyReference;
	}
}
