// Stand-in for the game's data SimulationEventEffect_DeactivateDistrict.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_DeactivateDistrict : SimulationEventEffect
	{
		public string TargetID;
	}
}
