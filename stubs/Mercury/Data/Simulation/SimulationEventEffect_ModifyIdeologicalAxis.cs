// Stand-in for the game's data SimulationEventEffect_ModifyIdeologicalAxis.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ModifyIdeologicalAxis : SimulationEventEffect
	{
		public DatatableElementReference IdeologicalAxisReference;
		public float Delta;
	}
}
