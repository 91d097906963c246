// Stand-in for the game's interop type OrderBattleUnitSetHealth.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleUnitSetHealth : Order
	{
	}
}
