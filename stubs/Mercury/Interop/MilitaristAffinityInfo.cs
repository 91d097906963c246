// Stand-in for the game's interop type MilitaristAffinityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MilitaristAffinityInfo
	{
		public bool IsCurrentlyActive;

		public Cyrotor.Mercury.Interop.AffinityActionInfo RaiseReservistArmy;

		public Cyrotor.FixedPoint RaiseReservistArmyPopulationInstantCost;

		public Cyrotor.FixedPoint RaiseReservistCooldown;

		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition ReservistArmyUnitDefinition;
	}
}
