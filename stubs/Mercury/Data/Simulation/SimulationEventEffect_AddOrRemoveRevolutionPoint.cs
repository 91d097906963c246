// Stand-in for the game's data SimulationEventEffect_AddOrRemoveRevolutionPoint.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddOrRemoveRevolutionPoint : SimulationEventEffect
	{
		public float Amount;
	}
}
