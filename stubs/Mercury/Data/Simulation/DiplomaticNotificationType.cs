// Stand-in for the game's data DiplomaticNotificationType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum DiplomaticNotificationType
	{
		None = 0,
		MediumSeverityWarning = 1,
		Info = 2,
		Opportunity = 3,
		Learning = 4,
		Urgent = 5,
		ReactionToDiplomaticAction = 6,
	}
}
