// Stand-in for the game's data CivicChoice.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CivicChoice
	{
		public Cyrotor.StaticString Name;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
	}
}
