// Stand-in for the game's data SimulationEventEffect_AddCivicPoints.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddCivicPoints : SimulationEventEffect
	{
		public float Amount;
	}
}
