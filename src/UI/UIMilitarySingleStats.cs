namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The single statistics of an army, a squadron or a unit that the military screens show one at a time. A screen's
	/// own name for a statistic stands for the statistic that it shows.
	/// </summary>
	public enum UIMilitarySingleStats
	{
		None,
		CombatStrength,
		TotalUpkeep,
		Veterancy,
		SupportModifier,
		DroppodModifier,
		FormationUpkeep,
		Health,
		MovementRatio,
		UnitCombatStrength = CombatStrength,
		NumberOfUnits = CombatStrength,
		CurrentNumberOfUnits = MovementRatio,
		IncomeUpkeep = TotalUpkeep,
		Strength = CombatStrength,
		MovementSpeed = MovementRatio,
		Upkeep = TotalUpkeep,
		MoneyUpkeep = TotalUpkeep,
		WildcardIcon = Veterancy,
		CombatPowerAvg = CombatStrength,
		VeterancyLevel = Veterancy
	}
}
