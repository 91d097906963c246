// Stand-in for the game's interop type OrderChangeArchetypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeArchetypes : Order
	{
		public Cyrotor.Mercury.Data.AI.Archetype Archetypes;
	}
}
