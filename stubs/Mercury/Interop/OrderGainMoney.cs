// Stand-in for the game's interop type OrderGainMoney.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGainMoney : Order
	{
		public int Gain;
	}
}
