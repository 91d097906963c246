// Stand-in for the game's interop names of an empire's exotic ability flags.
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Interop
{
	public static class ExoticAbilityFlags
	{
		public const SimulationEntityExoticAbilityFlag None = SimulationEntityExoticAbilityFlag.None;

		public const SimulationEntityExoticAbilityFlag AlwaysHasMaxCulturalProximityToMinorEmpire = SimulationEntityExoticAbilityFlag.AlwaysHasMaxCulturalProximityToMinorEmpire;

		public const SimulationEntityExoticAbilityFlag BonusPublicOrderOnBuildingComplete = SimulationEntityExoticAbilityFlag.BonusPublicOrderOnBuildingComplete;

		public const SimulationEntityExoticAbilityFlag CanTrespass = SimulationEntityExoticAbilityFlag.CanTrespass;

		public const SimulationEntityExoticAbilityFlag ProvideTradeToForeignEmpire = SimulationEntityExoticAbilityFlag.ProvideTradeToForeignEmpire;

		public const SimulationEntityExoticAbilityFlag CulturalProximityBoeingWithYou = SimulationEntityExoticAbilityFlag.CulturalProximityBoeingWithYou;
	}

	public static class EmpireExoticAbilityFlags
	{
		public const SimulationEntityExoticAbilityFlag CanClaimWonders = SimulationEntityExoticAbilityFlag.CanClaimWonders;
	}
}
