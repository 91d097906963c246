namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The single statistics of an army, a squadron or a unit that the military screens show one at a time.
	/// </summary>
	public enum UIMilitarySingleStats
	{
		None,
		CombatStrength,
		UnitCombatStrength = CombatStrength,
		NumberOfUnits,
		CurrentNumberOfUnits,
		IncomeUpkeep,
		Strength,
		MovementSpeed,
		Upkeep,
		TotalUpkeep,
		MoneyUpkeep,
		WildcardIcon,
		CombatPowerAvg,
		Veterancy,
		SupportModifier,
		DroppodModifier,
		FormationUpkeep,
		Health,
		MovementRatio,
		VeterancyLevel
	}
}
