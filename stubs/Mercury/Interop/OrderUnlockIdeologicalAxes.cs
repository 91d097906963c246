// Stand-in for the game's interop type OrderUnlockIdeologicalAxes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderUnlockIdeologicalAxes : Order
	{
	}
}
