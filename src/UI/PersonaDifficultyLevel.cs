namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// How hard a persona is to play against, from the combined quality of its attributes.
	/// </summary>
	public enum PersonaDifficultyLevel
	{
		Easy,
		Medium,
		Hard
	}
}
