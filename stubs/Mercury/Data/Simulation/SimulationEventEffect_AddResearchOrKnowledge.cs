// Stand-in for the game's data SimulationEventEffect_AddResearchOrKnowledge.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddResearchOrKnowledge : SimulationEventEffect
	{
		public float Amount;
	}
}
