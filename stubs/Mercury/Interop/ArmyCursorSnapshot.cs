// Stand-in for the game's interop type ArmyCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArmyCursorSnapshot : Snapshot<ArmyCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArmyActionInfo[] ArmyActions;

			public int ArmyInfoIndex;

			public int ArmyMissionIndex;

			public bool AutoExplore;

			public Cyrotor.Mercury.Interop.AwakeState AwakeState;

			public Cyrotor.Mercury.Interop.ActionUnlockInfo ReinforcementActionUnlockInfo;

			public bool CanCreateCampInPlace;

			public Cyrotor.FixedPoint CombatStrength;

			public Cyrotor.Mercury.Interop.ArmyCutForestActionInfo CutForestInfo;

			public int EmpireIndex;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

			public int EntityName;

			public Cyrotor.Mercury.Simulation.ArmyFlags Flags;

			public Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Flags FocusState;

			public ref Cyrotor.Mercury.Interop.ArmyActionInfo GetActionInfo(Cyrotor.Mercury.Interop.ArmyActionType arg0)
		{
			return ref this.ArmyActions[(int)arg0];
		}

			public int GoToActionInfoIndex;

			public Cyrotor.FixedPoint GrowthLimit;

			public Cyrotor.FixedPoint GrowthStock;

			public Cyrotor.FixedPoint GrowthStockFlooredInPercent;

			public Cyrotor.FixedPoint HealthRatio;

			public int IndexOfUnitInfo(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(int);
		}

			public int InvisibilityAvailability;

			public bool IsLocked;

			public bool IsNomadic;

			public Cyrotor.FixedPoint LandSpeed;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID LastArmyToFocus;

			public Cyrotor.StaticString LeaderUnitDefinitionName;

			public int MercenaryDurationInTurns;

			public int MercenaryIndex;

			public Cyrotor.FixedPoint MovementRatio;

			public Cyrotor.FixedPoint NavalSpeed;

			public Cyrotor.StaticString NavalTransportDefinitionName;

			public int NumberOfUnits;

			public int RansackInfoIndex;

			public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

			public int TileIndex;

			public Cyrotor.Mercury.Interop.UnitInfo[] UnitInfo;

			public Cyrotor.FixedPoint Upkeep;
		}

		public void AcknowledgeFocus()
		{
		}

		[Flags]
		public enum Flags
		{
			None = 0,
			FocusOn = 1 << 0,
		}

		public static ArmyCursorSnapshot Snapshot => Snapshots.ArmyCursorSnapshot;

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID[] arg1, int arg2)
		{
			this.Start();
		}
	}
}
