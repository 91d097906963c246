// Stand-in for the game's data SimulationEventEffect_AddGrowth.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddGrowth : SimulationEventEffect
	{
		public float Amount;
	}
}
