// Stand-in for the game's interop type OrderAirStrikeResultAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAirStrikeResultAcknowledge : Order
	{
		public int EmpireIndex;
	}
}
