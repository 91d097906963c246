// Stand-in for the game's interop type OrderGoToAndSettle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndSettle : Order
	{
	}
}
