// Stand-in for the game's data DiplomaticScoreModifier.
namespace Cyrotor.Mercury.Data.AI
{
	public enum DiplomaticScoreModifier
	{
		None = 0,
	}
}
