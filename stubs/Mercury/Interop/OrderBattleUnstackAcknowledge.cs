// Stand-in for the game's interop type OrderBattleUnstackAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnstackAcknowledge : Order
	{
		public int EmpireIndex;
	}
}
