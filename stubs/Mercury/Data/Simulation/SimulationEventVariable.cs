// Stand-in for the game's data SimulationEventVariable.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventVariable
	{
		public string Name;
	}
}
