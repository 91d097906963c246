// Stand-in for the game's interop type OrderFlyToAndMerge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderFlyToAndMerge : Order
	{
	}
}
