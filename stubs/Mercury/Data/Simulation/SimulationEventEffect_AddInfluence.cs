// Stand-in for the game's data SimulationEventEffect_AddInfluence.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddInfluence : SimulationEventEffect
	{
		public float Amount;
	}
}
