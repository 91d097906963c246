// Stand-in for the game's interop type OrderCreateAirStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateAirStrike : Order
	{
	}
}
