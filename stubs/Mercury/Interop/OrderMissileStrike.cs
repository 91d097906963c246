// Stand-in for the game's interop type OrderMissileStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMissileStrike : Order
	{
	}
}
