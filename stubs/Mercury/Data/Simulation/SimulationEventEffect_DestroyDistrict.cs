// Stand-in for the game's data SimulationEventEffect_DestroyDistrict.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_DestroyDistrict : SimulationEventEffect
	{
		public string TargetID;
	}
}
