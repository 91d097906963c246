// Stand-in for the game's interop type OrderAddUnitToSquadron.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAddUnitToSquadron : Order
	{
		public ulong SquadronGUID;

		public Cyrotor.StaticString UnitDefinition;
	}
}
