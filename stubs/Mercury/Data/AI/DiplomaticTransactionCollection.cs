// Stand-in for the game's data DiplomaticTransactionCollection.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticTransactionCollection
	{
		public int Count;
		public int LastAcknowledgedIndex;

		private Cyrotor.Mercury.Interop.DiplomaticTransaction[] transactions;

		public Cyrotor.Mercury.Interop.DiplomaticTransaction this[int index]
		{
			get
			{
				return this.transactions[index];
			}
			set
			{
				if (this.transactions == null)
				{
					this.transactions = new Cyrotor.Mercury.Interop.DiplomaticTransaction[index + 1];
				}
				else if (this.transactions.Length <= index)
				{
					System.Array.Resize(ref this.transactions, index + 1);
				}
				this.transactions[index] = value;
			}
		}
	}
}
