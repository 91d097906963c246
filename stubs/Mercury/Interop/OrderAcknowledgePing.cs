// Stand-in for the game's interop type OrderAcknowledgePing.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAcknowledgePing : Order
	{
		public int PingIndex;
	}
}
