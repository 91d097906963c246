// Stand-in for the game's interop type ArmyLostAtSeaNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyLostAtSeaNotificationData
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArmyGUID;
	}
}
