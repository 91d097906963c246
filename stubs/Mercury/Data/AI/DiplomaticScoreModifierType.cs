// Stand-in for the game's data DiplomaticScoreModifierType.
namespace Cyrotor.Mercury.Data.AI
{
	public enum DiplomaticScoreModifierType
	{
		None = 0,
		Failure = 1,
		Score = 2,
	}
}
