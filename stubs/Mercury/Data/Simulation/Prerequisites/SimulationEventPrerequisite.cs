// Stand-in for the game's data SimulationEventPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class SimulationEventPrerequisite
	{
	}
}
