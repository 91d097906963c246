// Stand-in for the game's interop type OrderAddUnitToArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAddUnitToArmy : Order
	{
		public ulong ArmyGUID;

		public bool IgnoreArmyFull;

		public Cyrotor.StaticString UnitDefinition;
	}
}
