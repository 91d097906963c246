// Stand-in for the game's interop type OrderCreateBattle.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateBattle : Order
	{
		public bool UseAutoResolve;
	}
}
