// Stand-in for the game's data SimulationEventEffect_AddEmpirePermanentFactionTrait.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddEmpirePermanentFactionTrait : SimulationEventEffect
	{
		public DatatableElementReference FactionTrait;
	}
}
