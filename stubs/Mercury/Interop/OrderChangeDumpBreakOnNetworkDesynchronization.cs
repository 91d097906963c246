// Stand-in for the game's interop type OrderChangeDumpBreakOnNetworkDesynchronization.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeDumpBreakOnNetworkDesynchronization : Order
	{
		public OrderChangeDumpBreakOnNetworkDesynchronization()
		{
		}

		public OrderChangeDumpBreakOnNetworkDesynchronization(bool arg0)
		{
		}
	}
}
