// Stand-in for the game's interop type OrderAssimilateMinorEmpire.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAssimilateMinorEmpire : Order
	{
		public byte MinorEmpireIndex;
	}
}
