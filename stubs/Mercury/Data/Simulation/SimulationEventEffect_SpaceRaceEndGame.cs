// Stand-in for the game's data SimulationEventEffect_SpaceRaceEndGame.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_SpaceRaceEndGame : SimulationEventEffect
	{
	}
}
