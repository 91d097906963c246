// Stand-in for the game's interop type OrderSpawnSquadron.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSpawnSquadron : Order
	{
		public Cyrotor.StaticString[] UnitDefinitions;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
