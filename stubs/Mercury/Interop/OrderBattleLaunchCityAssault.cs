// Stand-in for the game's interop type OrderBattleLaunchCityAssault.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleLaunchCityAssault : Order
	{
		public Cyrotor.Hexagon.Direction AssaultDirection;

		public Cyrotor.Mercury.WorldPosition AssaultPosition;

		public Cyrotor.Mercury.Interop.BattleGroupRoleType AssaultRole;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;
	}
}
