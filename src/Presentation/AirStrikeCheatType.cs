namespace Cyrotor.Mercury
{
	/// <summary>
	/// The air strike cheats of a tester's build (see <see cref="AirStrikeDebug"/>). None and Debug
	/// are not shown as toggles.
	/// </summary>
	public enum AirStrikeCheatType
	{
		None,

		Debug,

		/// <summary>
		/// Spreads the dogfights of an air strike evenly over the defending squadrons.
		/// </summary>
		SpreadDogfightTargetsEvenly
	}
}
