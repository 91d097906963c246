// Stand-in for the game's interop type RequestDistrictPlacementBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestDistrictPlacementBreakdown : Request
	{
		public Cyrotor.Mercury.Interop.FimsInfo DistrictGain;

		public Cyrotor.Mercury.Interop.FimsInfo EmpireGain;

		public Cyrotor.Mercury.Interop.FimsInfo ExploitationGain;

		public Cyrotor.StaticString ExtensionDefinition;

		public Cyrotor.Mercury.Interop.RequestDistrictPlacementBreakdown.RequestDistrictPlacementBreakdownFailureFlags FailureFlags;

		[Flags]
		public enum RequestDistrictPlacementBreakdownFailureFlags
		{
			None = 0,
		}

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

		public Cyrotor.Mercury.Interop.FimsInfo SettlementGain;

		public Cyrotor.Mercury.Interop.FimsInfo SynergieOnDistrictGain;

		public Cyrotor.Mercury.Interop.FimsInfo SynergieOnNeighbourGain;

		public int TileIndex;
	}
}
