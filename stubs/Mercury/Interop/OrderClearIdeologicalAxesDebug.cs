// Stand-in for the game's interop type OrderClearIdeologicalAxesDebug.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderClearIdeologicalAxesDebug : Order
	{
	}
}
