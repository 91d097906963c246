// Stand-in for the game's interop type OrderUnlockIdeologicalCombintation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderUnlockIdeologicalCombintation : Order
	{
	}
}
