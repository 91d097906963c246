// Stand-in for the game's interop type OrderDestroyPing.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDestroyPing : Order
	{
		public int PingIndex;
	}
}
