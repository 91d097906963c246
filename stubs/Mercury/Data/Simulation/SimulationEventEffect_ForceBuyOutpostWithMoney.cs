// Stand-in for the game's data SimulationEventEffect_ForceBuyOutpostWithMoney.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_ForceBuyOutpostWithMoney : SimulationEventEffect
	{
	}
}
