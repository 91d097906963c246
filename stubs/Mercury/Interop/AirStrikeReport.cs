// Stand-in for the game's interop type AirStrikeReport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AirStrikeReport
	{
		public int AirStrikeActionCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AirStrikeGuid;

		public Cyrotor.Mercury.Interop.AirStrikeReportGroupInfo Attacker;

		public int AttackerTileIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int BattleOrderIndex;

		public Cyrotor.Mercury.Interop.AirStrikeReportGroupInfo Defender;

		public int DefenderTileIndex;

		public Cyrotor.Mercury.Interop.AirStrikeStatus SimulationAirStrikeState;
	}
}
