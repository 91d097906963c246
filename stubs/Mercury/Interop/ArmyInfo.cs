// Stand-in for the game's interop type ArmyInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyInfo : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.Mercury.Simulation.ArmyFlags ArmyFlags;

		public int ArmyPathNodeCancelIndex;

		public int ArmyPathNodeCurrentIndex;

		public int ArmyPathNodeStartIndex;

		public Cyrotor.Mercury.Interop.ArmyState ArmyState;

		public bool AutoExplore;

		public Cyrotor.Mercury.Interop.AwakeState AwakeState;

		public bool CanFurtherGoToAction;

		public Cyrotor.FixedPoint CombatStrength;

		public Cyrotor.Mercury.Interop.ArmyCutForestActionInfo CutForestActionInfo;

		public byte EmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

		public static class Flags
		{
			public const Cyrotor.Mercury.Simulation.ArmyFlags None = Cyrotor.Mercury.Simulation.ArmyFlags.None;

			public const Cyrotor.Mercury.Simulation.ArmyFlags IsOnBoard = Cyrotor.Mercury.Simulation.ArmyFlags.IsOnBoard;
		}

		public int GetNumberOfStripes()
		{
			return default(int);
		}

		public int GoToActionIndex;

		public bool HasGoToAction;

		public Cyrotor.FixedPoint HealthRatio;

		public Cyrotor.FixedPoint HealthRatioNotInvisible;

		public Cyrotor.FixedPoint HealthRegen;

		public int InvisibilityAvailability;

		public bool IsEngagedInBattle;

		public bool IsLocked;

		public bool IsLockedByBattle;

		public bool IsLostAtSea;

		public bool IsLostAtSeaFatal;

		public bool IsTrespassingFatal;

		public Cyrotor.FixedPoint LandSpeed;

		public Cyrotor.StaticString LeaderUnitDefinitionName;

		public Cyrotor.StaticString LeaderVisualAffinityName;

		public int MercenaryIndex;

		public int MoveFrame;

		public Cyrotor.FixedPoint MovementRatio;

		public Cyrotor.FixedPoint NavalSpeed;

		public Cyrotor.StaticString NavalTransportDefinitionName;

		public int NumberOfUnits;

		public int NumberOfUnitsNotInvisible;

		public int PoolAllocationIndex;

		public int SiegeInfoIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int TileIndex;

		public Cyrotor.FixedPoint Upkeep;
	}
}
