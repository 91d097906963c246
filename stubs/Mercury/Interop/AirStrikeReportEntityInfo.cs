// Stand-in for the game's interop type AirStrikeReportEntityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AirStrikeReportEntityInfo
	{
		public ulong EntityGuid;

		public float HealthRatio;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SquadronGuid;

		public int SquadronUnitPoolIndex;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
