// Stand-in for the game's data SimulationEventEffect_UnlockConstructible.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockConstructible : Cyrotor.Mercury.Data.Simulation.SimulationEventEffect
	{
		public dynamic ConstructibleReferences;
	}
}
