// Stand-in for the game's data SimulationEventEffect_RevealNewWorld.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_RevealNewWorld : SimulationEventEffect
	{
	}
}
