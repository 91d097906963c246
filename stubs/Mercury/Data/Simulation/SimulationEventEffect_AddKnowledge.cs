// Stand-in for the game's data SimulationEventEffect_AddKnowledge.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddKnowledge : SimulationEventEffect
	{
		public float Amount;
		public string TargetID;
	}
}
