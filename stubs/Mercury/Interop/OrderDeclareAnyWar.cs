// Stand-in for the game's interop type OrderDeclareAnyWar.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDeclareAnyWar : Order
	{
		public int OtherEmpireIndex;
	}
}
