// Stand-in for the game's interop type OrderSpawnArmy.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSpawnArmy : Order
	{
		public Cyrotor.StaticString[] UnitDefinitions;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
