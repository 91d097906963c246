// Stand-in for the game's data SimulationEventEffect_UnlockAction.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockAction : SimulationEventEffect
	{
		public string ActionType;
	}
}
