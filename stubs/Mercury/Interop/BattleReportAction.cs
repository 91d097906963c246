// Stand-in for the game's interop type BattleReportAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleReportAction
	{
		public int AdditionalData;

		public int[] BattleArenaTileIndexes;

		public int BattleOrderIndex;

		public Cyrotor.Mercury.Interop.BattleReportUnitInfo[] BattleUnitInfo;

		public Cyrotor.Mercury.Data.Simulation.BattleReportVision[] BattleVisibility;

		public Cyrotor.Mercury.Interop.BattleCapturePoint[] CapturePoints;

		public Cyrotor.Mercury.Interop.BattleReportAction[] Children;

		public int ChildrenCount;

		public Cyrotor.Hexagon.Direction Direction;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] DistrictGUIDs;

		public Cyrotor.Mercury.Interop.BattleReportDistrictInfo[] DistrictInfo;

		public int EmpireIndex;

		public static Cyrotor.Mercury.Interop.BattleReportAction Empty;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public Cyrotor.Mercury.Interop.ParticipantInfo ParticipantInfo;

		public object Print()
		{
			return default(object);
		}

		public Cyrotor.Mercury.Data.World.BattleReportActionTypes Type;
	}
}
