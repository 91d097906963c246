// Stand-in for the game's data SimulationEventEffect_UnlockResource.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockResource : SimulationEventEffect
	{
		public DatatableElementReference[] ResourceReferences = new DatatableElementReference[0];
	}
}
