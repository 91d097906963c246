// Stand-in for the game's data NarrativeEventTrigger.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventTrigger
	{
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.SimulationEventTrigger SimulationEventTrigger = new Cyrotor.Mercury.Data.Simulation.Prerequisites.SimulationEventTrigger();
	}
}
