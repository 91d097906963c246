// Stand-in for the game's interop type OrderChangeUnitsXP.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeUnitsXP : Order
	{
	}
}
