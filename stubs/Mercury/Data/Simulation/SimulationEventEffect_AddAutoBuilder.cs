// Stand-in for the game's data SimulationEventEffect_AddAutoBuilder.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddAutoBuilder : SimulationEventEffect
	{
		public DatatableElementReference ConstructibleReference;
		public string SettlementStatusPrerequisite;
	}
}
