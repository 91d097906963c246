// Stand-in for the game's data SimulationEventEffect_ForceAntiImperialism.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ForceAntiImperialism : SimulationEventEffect
	{
	}
}
