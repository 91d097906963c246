namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The single statistics of an army that the military screens show, and the styles of their
	/// items (a circle).
	/// </summary>
	public enum UIArmySingleStats
	{
		None,
		CombatStrength,
		Strength,
		CombatPowerAvg,
		ArmySize,
		NumberOfUnits,
		NumberOfMilitaryUnits,
		Units,
		MovementRatio,
		MovementSpeed,
		Upkeep,
		Upkeep_Land,
		MoneyUpkeep,
		TotalUpkeep,
		Circle
	}
}
