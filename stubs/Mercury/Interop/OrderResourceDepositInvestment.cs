// Stand-in for the game's interop type OrderResourceDepositInvestment.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderResourceDepositInvestment : Order
	{
		public int DepositIndex;
	}
}
