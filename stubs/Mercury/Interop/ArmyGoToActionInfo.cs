// Stand-in for the game's interop type ArmyGoToActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyGoToActionInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ActionArmy;

		public Cyrotor.Mercury.Interop.ActionStatus ActionStatus;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ActionTarget;

		public Cyrotor.Mercury.Interop.ArmyGoToActionType ActionType;

		public Cyrotor.Mercury.Interop.ArmyGoToActionInfo[] Data;
	}
}
