namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The single statistics of an army or a squadron whose UI mapper (icon, title, description) a
	/// single-stat item shows beside the value.
	/// </summary>
	public enum UIArmySingleStats
	{
		None,
		CombatStrength,
		CombatPowerAvg,
		Strength,
		Circle,
		ArmySize,
		Units,
		NumberOfUnits,
		NumberOfMilitaryUnits,
		MovementSpeed,
		MovementRatio,
		Upkeep,
		Upkeep_Land,
		MoneyUpkeep,
		TotalUpkeep
	}
}
