// Stand-in for the game's interop type OrderArtilleryStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderArtilleryStrike : Order
	{
		public OrderArtilleryStrike()
		{
		}

		public OrderArtilleryStrike(Cyrotor.Mercury.Simulation.SimulationEntityGUID entityGUID, Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGUID, int arg2, Cyrotor.Mercury.Interop.DamageActionType damageActionType)
		{
		}
	}
}
