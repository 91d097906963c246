// Stand-in for the game's data DiplomaticLogEntryType.
namespace Cyrotor.Mercury.Data.AI
{
	public enum DiplomaticLogEntryType
	{
		None = 0,
		AIMood = 1,
		DiplomaticAction = 2,
		EmpireBoughtResource = 3,
		Influence = 4,
		LogAction = 5,
		MoodChange = 6,
		Resource = 7,
	}
}
