// Stand-in for the game's interop type BattleReport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class BattleReport
	{
		public Cyrotor.Mercury.Interop.BattleReportGroupInfo Attacker;

		public int AttackerEmpireIndex;

		public int AttackerTileIndex;

		public int BattleActionCount;

		public int ConfirmationTime;

		public int ContenderRoundTime;

		public int DeploymentTime;

		public Cyrotor.Mercury.Interop.BattleReportAction[] BattleActions;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGuid;

		public Cyrotor.Mercury.Interop.BattleReportGroupInfo Defender;

		public int DefenderEmpireIndex;

		public int DefenderTileIndex;

		public static int GroupModifierAdditionalDataMask = 0xFF00;

		public static int GroupRoleAdditionalDataMask = 0xFF;

		public bool HasBeenAutoResolve;

		public int SiegeInfoIndex;

		public Cyrotor.Mercury.Interop.BattleState SimulationBattleState;

		public Cyrotor.Stopwatch Timer;
	}
}
