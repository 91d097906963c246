// Stand-in for the game's interop type OrderGoToAndJoinBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndJoinBattle : Order
	{
	}
}
