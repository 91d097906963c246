// Stand-in for the game's interop type BattleReportDistrictInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleReportDistrictInfo : IInfoWithSimulationEntityGUID
	{
		public float FortificationHealth;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
