// Stand-in for the game's data SimulationEventEffect_AddOrRemovePopulation.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddOrRemovePopulation : SimulationEventEffect
	{
		public int Population;
		public string TargetID;
	}
}
