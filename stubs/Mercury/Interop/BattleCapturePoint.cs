// Stand-in for the game's interop type BattleCapturePoint.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleCapturePoint
	{
		public int OriginatorEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID OriginatorGUID;

		public int OwnerEmpireIndex;

		public Cyrotor.Mercury.Interop.BattleGroupRoleType OwnerGroup;

		public Cyrotor.Mercury.WorldPosition Position;
	}
}
