// Stand-in for the game's interop type OrderEnableFogOfWar.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderEnableFogOfWar : Order
	{
		public bool Enable;
	}
}
