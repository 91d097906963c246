// Stand-in for the game's data SimulationEventEffect_ProhibitAction.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ProhibitAction : SimulationEventEffect
	{
		public string ActionType;
	}
}
