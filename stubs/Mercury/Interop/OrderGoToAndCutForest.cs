// Stand-in for the game's interop type OrderGoToAndCutForest.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndCutForest : Order
	{
	}
}
