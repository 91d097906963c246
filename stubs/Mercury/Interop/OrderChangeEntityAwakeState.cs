// Stand-in for the game's interop type OrderChangeEntityAwakeState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeEntityAwakeState : Order
	{
		public Cyrotor.Mercury.Interop.AwakeState AwakeState;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGuid;
	}
}
