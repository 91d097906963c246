// Stand-in for the game's interop type OrderTutorialMinorArmyFreeze.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderTutorialMinorArmyFreeze : Order
	{
		public OrderTutorialMinorArmyFreeze()
		{
		}

		public OrderTutorialMinorArmyFreeze(Cyrotor.Mercury.Simulation.SimulationEntityGUID anchoredPinArmyGUID, bool arg1)
		{
		}
	}
}
