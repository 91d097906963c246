// Stand-in for the game's data DiplomaticScoreModifierEntry.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticScoreModifierEntry
	{
	}
}
