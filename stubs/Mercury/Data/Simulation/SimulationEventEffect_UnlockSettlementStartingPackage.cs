// Stand-in for the game's data SimulationEventEffect_UnlockSettlementStartingPackage.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_UnlockSettlementStartingPackage : SimulationEventEffect
	{
		public DatatableElementReference StartingPackageReference;
	}
}
