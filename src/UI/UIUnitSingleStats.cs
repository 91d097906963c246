namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The single statistics of a unit whose UI mapper (icon, title, description) a single-stat
	/// item shows beside the value.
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
