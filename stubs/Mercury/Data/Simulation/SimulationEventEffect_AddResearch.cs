// Stand-in for the game's data SimulationEventEffect_AddResearch.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddResearch : SimulationEventEffect
	{
		public float Amount;
		public string TargetID;
	}
}
