// Stand-in for the game's data SimulationEventEffect_AddEmpireExoticDiplomaticAbility.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimulationEventEffect_AddEmpireExoticDiplomaticAbility : SimulationEventEffect
	{
		public string DiplomaticAbilities;
	}
}
