// Stand-in for the game's interop type RequestArmyActionAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestArmyActionAt : Request
	{
		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags ArmyActionFailureFlags;

		public Cyrotor.Mercury.Interop.AvailableAirportFailureFlags AvailableAirportFailureFlags;

		public Cyrotor.Mercury.Interop.BattleReinforcementFailureFlags BattleReinforcementFailureFlags;

		public int DestinationEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public Cyrotor.Mercury.Interop.PathArmyAction ForcedPathArmyActionAtPosition;

		public Cyrotor.Mercury.Interop.PathArmyActionConditionFlags PathActionConditionFlags;

		public Cyrotor.Mercury.Interop.PathArmyActionFailureFlags PathActionFailureFlags;

		public Cyrotor.Mercury.Interop.PathArmyAction PathArmyActionAtPosition;

		public Cyrotor.Mercury.Simulation.AStarResults PathToTarget;

		public int PenultimateTileIndex;

		public int RansackNumberOfTargetedEmpire;

		public int[] RansackTargetedEmpireIndexes;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] SelectedUnits = new Cyrotor.Mercury.Simulation.SimulationEntityGUID[0];

		public int SelectedUnitsCount;

		public int TargetEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetGUID;

		public int TargetTileIndex;
	}
}
