// Stand-in for the game's data DiplomaticTransactionCollection.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticTransactionCollection
	{
		public int Count;
		public int LastAcknowledgedIndex;
	}
}
