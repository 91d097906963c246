// Stand-in for the game's interop type ExoticAbilityFlags.
namespace Cyrotor.Mercury.Interop
{
	public static class ExoticAbilityFlags
	{
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag None = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.None;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag Conqueror = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.Conqueror;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag ProvideTradeToForeignEmpire = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.ProvideTradeToForeignEmpire;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag AlwaysHasMaxCulturalProximityToMinorEmpire = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.AlwaysHasMaxCulturalProximityToMinorEmpire;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag BonusPublicOrderOnBuildingComplete = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.BonusPublicOrderOnBuildingComplete;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag CulturalProximityBoeingWithYou = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.CulturalProximityBoeingWithYou;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag CanTrespass = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.CanTrespass;
		public const Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag CanClaimWonders = Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag.CanClaimWonders;
	}
}
