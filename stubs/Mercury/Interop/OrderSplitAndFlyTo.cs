// Stand-in for the game's interop type OrderSplitAndFlyTo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSplitAndFlyTo : Order
	{
	}
}
