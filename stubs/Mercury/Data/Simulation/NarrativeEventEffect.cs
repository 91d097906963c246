// Stand-in for the game's data NarrativeEventEffect.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventEffect
	{
		public SimulationEventEffect SimulationEventEffect;
	}
}
