// Stand-in for the game's data SimulationEventEffect_ForceSecular.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ForceSecular : SimulationEventEffect
	{
	}
}
