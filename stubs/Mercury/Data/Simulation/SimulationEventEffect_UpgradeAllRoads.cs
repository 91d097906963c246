// Stand-in for the game's data SimulationEventEffect_UpgradeAllRoads.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UpgradeAllRoads : SimulationEventEffect
	{
	}
}
