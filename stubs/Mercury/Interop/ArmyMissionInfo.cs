// Stand-in for the game's interop type ArmyMissionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyMissionInfo
	{
		public Cyrotor.Mercury.Interop.ArmyMissionInfo[] Data;

		public Cyrotor.Mercury.Data.Simulation.ArmyMissionTypes MissionType;

		public object PrettyPrint()
		{
			return default(object);
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetEntityGUID;

		public int TargetIndex;

		public Cyrotor.Mercury.WorldPosition TargetWorldPosition;
	}
}
