// Stand-in for the game's interop type AirStrikeReportGroupInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AirStrikeReportGroupInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID MainEntityGUID;
	}
}
