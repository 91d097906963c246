// Stand-in for the game's data SimulationEventTrigger.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class SimulationEventTrigger
	{
		public SimulationEventPrerequisite[] Prerequisites = new SimulationEventPrerequisite[0];
	}
}
