// Stand-in for the game's data SimulationEventEffect_LaunchSatellite.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_LaunchSatellite : SimulationEventEffect
	{
	}
}
