// Stand-in for the game's data SimulationEventEffect_AddEmpireBattleAbility.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddEmpireBattleAbility : SimulationEventEffect
	{
		public DatatableElementReference BattleAbilityDefinition;
	}
}
