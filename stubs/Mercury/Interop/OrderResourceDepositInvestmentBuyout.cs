// Stand-in for the game's interop type OrderResourceDepositInvestmentBuyout.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderResourceDepositInvestmentBuyout : Order
	{
		public int DepositIndex;
	}
}
