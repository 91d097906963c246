// Stand-in for the game's data SimulationEventEffect_RaiseOveruseFlag.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_RaiseOveruseFlag : SimulationEventEffect
	{
		public string TargetID;
	}
}
