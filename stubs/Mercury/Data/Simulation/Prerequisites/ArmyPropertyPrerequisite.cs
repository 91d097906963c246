// Stand-in for the game's data ArmyPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ArmyPropertyPrerequisite
	{
		public enum Properties
		{
			None = 0,
			HealthRatio = 1,
			NumberOfUnit = 2,
			IsInAir = 3,
			NumberOfSelectedUnits = 4,
			HighestSelectedUnitVeterancy = 5,
			HighestArmyVeterancy = 6,
			SelectedUnitUpgradable = 7,
			NumberOfUnitsWithUpgradeAvailable = 8,
			CurrentTerritoryOwner = 9,
			CanCreateCampInPlace = 10,
		}

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Properties Property;
		public Cyrotor.FixedPoint Value;
	}
}
