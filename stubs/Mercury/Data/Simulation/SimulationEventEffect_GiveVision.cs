// Stand-in for the game's data SimulationEventEffect_GiveVision.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_GiveVision : SimulationEventEffect
	{
		public int VisionRange;
	}
}
