// Stand-in for the game's data SimulationEventEffect_AddFame.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddFame : SimulationEventEffect
	{
		public float Amount;
	}
}
