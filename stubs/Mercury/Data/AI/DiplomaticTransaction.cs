// Stand-in for the game's data DiplomaticTransaction.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticTransaction
	{
		public bool InitiateByMe;
		public int MyEmpire;
		public int OtherEmpire;
		public int PrimaryTransactionInfo;
		public int SecondaryTransactionInfo;
		public object Transaction;
	}
}
