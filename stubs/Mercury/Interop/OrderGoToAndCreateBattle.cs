// Stand-in for the game's interop type OrderGoToAndCreateBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndCreateBattle : Order
	{
	}
}
