// Stand-in for the game's interop type OrderBattleUnitActionAcknowledge.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnitActionAcknowledge : Order
	{
		public int EmpireIndex;
	}
}
