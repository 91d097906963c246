// Stand-in for the game's data SimulationEventEffect_ResetAllCivics.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ResetAllCivics : SimulationEventEffect
	{
	}
}
