// Stand-in for the game's data SimulationEventEffect_ForceImperialism.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ForceImperialism : SimulationEventEffect
	{
	}
}
