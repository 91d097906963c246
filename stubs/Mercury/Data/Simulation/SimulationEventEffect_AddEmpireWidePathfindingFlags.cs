// Stand-in for the game's data SimulationEventEffect_AddEmpireWidePathfindingFlags.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddEmpireWidePathfindingFlags : SimulationEventEffect
	{
		public string PathfindingFlag;
	}
}
