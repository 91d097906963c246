// Stand-in for the game's data SimulationEventEffect_KillUnitFromArmy.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_KillUnitFromArmy : SimulationEventEffect
	{
		public int UnitsToKill;
	}
}
