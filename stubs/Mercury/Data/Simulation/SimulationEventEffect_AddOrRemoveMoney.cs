// Stand-in for the game's data SimulationEventEffect_AddOrRemoveMoney.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddOrRemoveMoney : SimulationEventEffect
	{
		public float Amount;
		public string TargetID;
	}
}
