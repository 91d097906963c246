// Stand-in for the game's interop type DiplomaticTransaction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticTransaction
	{
		public bool InitiateByMe;

		public int MyEmpire;

		public int OtherEmpire;

		public int PrimaryTransactionInfo;

		public int SecondaryTransactionInfo;

		public Cyrotor.Mercury.Interop.DiplomaticTransactionType Transaction;
	}
}
