// Stand-in for the game's interop type OrderGoToAndMerge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndMerge : Order
	{
	}
}
