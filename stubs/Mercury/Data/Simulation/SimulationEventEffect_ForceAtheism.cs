// Stand-in for the game's data SimulationEventEffect_ForceAtheism.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ForceAtheism : SimulationEventEffect
	{
	}
}
