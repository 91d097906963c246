// Stand-in for the game's data FactionAffinityDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionAffinityDefinition : OdinDatatableElement
	{
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
	}
}
