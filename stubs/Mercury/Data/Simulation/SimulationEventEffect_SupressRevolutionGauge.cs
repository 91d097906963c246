// Stand-in for the game's data SimulationEventEffect_SupressRevolutionGauge.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_SupressRevolutionGauge : SimulationEventEffect
	{
		public string TargetID;
	}
}
