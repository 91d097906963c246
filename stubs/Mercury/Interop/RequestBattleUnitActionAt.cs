// Stand-in for the game's interop type RequestBattleUnitActionAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleUnitActionAt : Request
	{
		public Cyrotor.Mercury.Interop.BattleAttackFailureFlags ActionFailureFlags;

		public Cyrotor.Mercury.Interop.BattleUnitActionFlags ActionFlagsAtPosition;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public Cyrotor.Mercury.Interop.BattleUnitActionFlags ForcedActionFlagsAtPosition;

		public int LineOfSightObstructionTileIndex;

		public Cyrotor.Mercury.Simulation.AStarResults PathToTarget;

		public int PenultimateTileIndex;

		public Cyrotor.Mercury.Simulation.AStarResults TargetSwapPath;

		public int TargetTileIndex;
	}
}
