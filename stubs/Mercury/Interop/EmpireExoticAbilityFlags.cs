// Stand-in for the game's interop type EmpireExoticAbilityFlags.
namespace Cyrotor.Mercury.Interop
{
	public static class EmpireExoticAbilityFlags
	{
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag None = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.None;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag CanClaimWonders = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.CanClaimWonders;
	}
}
