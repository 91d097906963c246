// Stand-in for the game's interop type OrderBattleSetForcedAIControl.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderBattleSetForcedAIControl : Order
	{
		public OrderBattleSetForcedAIControl()
		{
		}

		public OrderBattleSetForcedAIControl(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid, int empireIndex, bool arg2)
		{
		}
	}
}
