// Stand-in for the game's interop type OrderCreatePingAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreatePingAt : Order
	{
		public Cyrotor.Mercury.Interop.PingContent Content;

		public Cyrotor.Mercury.Interop.PingTargetFilter TargetFilter;

		public int TileIndex;
	}
}
