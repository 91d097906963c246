// Stand-in for the game's data DiplomaticGreetingsType.
namespace Cyrotor.Mercury.Data.AI
{
	public enum DiplomaticGreetingsType
	{
		None = 0,
		FirstMeeting = 1,
		FirstMeetingVoice = 2,
		WarWithThirdParty_Culprit = 3,
		WarWithThirdParty_Victim = 4,
		FormalWarAvailableSoon = 5,
		FormalWarAvailableNextTurn = 6,
		GreetingsMade = 7,
	}
}
