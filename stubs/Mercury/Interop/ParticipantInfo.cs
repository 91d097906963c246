// Stand-in for the game's interop type ParticipantInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ParticipantInfo
	{
		public bool AreAllUnitsDeployedOrDead()
		{
			return default(bool);
		}

		public Cyrotor.Mercury.Simulation.ArmyFlags ArmyFlags;

		public Cyrotor.Mercury.Interop.BattleReportUnitInfo[] BattleReportUnitInfos;

		public Cyrotor.FixedPoint CombatStrength;

		public int ComputeNumberOfAliveUnits()
		{
			return default(int);
		}

		public int ComputeNumberOfUndeployedUnits()
		{
			return default(int);
		}

		public void CopyTo(ref Cyrotor.Mercury.Interop.ParticipantInfo arg0)
		{
			arg0 = this;
			arg0.BattleReportUnitInfos = (Cyrotor.Mercury.Interop.BattleReportUnitInfo[])this.BattleReportUnitInfos?.Clone();
			arg0.UnitsGuids = (Cyrotor.Mercury.Simulation.SimulationEntityGUID[])this.UnitsGuids?.Clone();
		}

		public int EmpireIndex;

		public int EntityName;

		public int GetIndexForDeployingUnit()
		{
			return default(int);
		}

		public float HealthRatio;

		public float HealthRegen;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ParticipantGUID;

		public Cyrotor.Mercury.Simulation.ParticipantRole ParticipantRole;

		public Cyrotor.Mercury.Interop.ParticipantType ParticipantType;

		public int TileIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] UnitsGuids;

		public Cyrotor.FixedPoint Upkeep;
	}
}
