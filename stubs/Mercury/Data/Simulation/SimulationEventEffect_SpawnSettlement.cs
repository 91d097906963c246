// Stand-in for the game's data SimulationEventEffect_SpawnSettlement.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_SpawnSettlement : SimulationEventEffect
	{
	}
}
