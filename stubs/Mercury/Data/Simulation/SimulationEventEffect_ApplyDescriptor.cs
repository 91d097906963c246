// Stand-in for the game's data SimulationEventEffect_ApplyDescriptor.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ApplyDescriptor : SimulationEventEffect
	{
		public DatatableElementReference Descriptor;
	}
}
