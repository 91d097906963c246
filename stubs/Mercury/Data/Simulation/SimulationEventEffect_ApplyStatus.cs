// Stand-in for the game's data SimulationEventEffect_ApplyStatus.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ApplyStatus : SimulationEventEffect
	{
		public DatatableElementReference StatusDefinition;
		public string TargetID;
		public int Duration;
	}
}
