// Stand-in for the game's data SimulationEventEffect_ApplyCostModifier.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ApplyCostModifier : SimulationEventEffect
	{
		public DatatableElementReference CostModifierReference;
	}
}
