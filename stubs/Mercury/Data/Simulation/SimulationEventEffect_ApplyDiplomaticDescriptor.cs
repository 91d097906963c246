// Stand-in for the game's data SimulationEventEffect_ApplyDiplomaticDescriptor.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ApplyDiplomaticDescriptor : SimulationEventEffect
	{
		public DatatableElementReference Descriptor;
	}
}
