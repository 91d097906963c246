// Stand-in for the game's interop type ArmyActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyActionInfo
	{
		public Cyrotor.Mercury.Interop.ActionUnlockInfo ActionUnlockInfo;

		public Cyrotor.Mercury.Interop.ArmyActionType ArmyAction;

		public int AvailableUnitsCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] AvailableUnitsGUIDs;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags FailureFlags;

		public Cyrotor.FixedPoint InstantCultureCost;

		public Cyrotor.FixedPoint InstantMoneyCost;

		public Cyrotor.FixedPoint InstantUnitCost;

		public bool IsValid;

		public int TargetsCount;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags[] TargetsFailureFlags;

		public int[] TargetsPositions;
	}
}
