// Stand-in for the game's interop type OrderArtilleryStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderArtilleryStrike : Order
	{
	}
}
