// Stand-in for the game's data DiplomaticTransaction.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticTransaction
	{
	}
}
