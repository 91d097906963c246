// Stand-in for the game's data SimulationEventEffect_RemoveSettlementImprovement.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_RemoveSettlementImprovement : SimulationEventEffect
	{
		public DatatableElementReference ImprovementDefinition;
	}
}
