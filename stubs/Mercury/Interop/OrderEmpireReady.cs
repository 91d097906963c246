// Stand-in for the game's interop type OrderEmpireReady.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderEmpireReady : Order
	{
	}
}
