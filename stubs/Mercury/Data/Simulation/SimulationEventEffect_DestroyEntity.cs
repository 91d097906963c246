// Stand-in for the game's data SimulationEventEffect_DestroyEntity.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_DestroyEntity : SimulationEventEffect
	{
		public string TargetID;
	}
}
