// Stand-in for the game's data DiplomaticLogEntry.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticLogEntry
	{
	}
}
