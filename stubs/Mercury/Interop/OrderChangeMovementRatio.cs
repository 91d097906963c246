// Stand-in for the game's interop type OrderChangeMovementRatio.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeMovementRatio : Order
	{
	}
}
