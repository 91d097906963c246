// Stand-in for the game's interop type OrderAcknowledgeTransactions.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAcknowledgeTransactions : Order
	{
		public int LastTransactionIndex;

		public int OtherEmpireIndex;
	}
}
