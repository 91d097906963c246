namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The single statistics of a unit that the military screens show.
	/// </summary>
	public enum UIUnitSingleStats
	{
		None,
		CombatStrength,
		Upkeep,
		VeterancyLevel,
		WildcardIcon
	}
}
