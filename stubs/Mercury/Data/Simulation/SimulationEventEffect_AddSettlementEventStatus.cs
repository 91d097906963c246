// Stand-in for the game's data SimulationEventEffect_AddSettlementEventStatus.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddSettlementEventStatus : SimulationEventEffect
	{
		public string SettlementEvent;
		public DatatableElementReference StatusToApply;
		public int Duration;
	}
}
