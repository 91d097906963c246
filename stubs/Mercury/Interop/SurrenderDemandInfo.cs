// Stand-in for the game's interop type SurrenderDemandInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SurrenderDemandInfo
	{
		public Cyrotor.Mercury.Interop.DemandGain DemandGain;

		public Cyrotor.Mercury.Interop.DemandGainType DemandGainType;

		public int DemandIndex;

		public bool Included;

		public Cyrotor.FixedPoint NumberOfGrievances;

		public Cyrotor.FixedPoint WarCostPerGrievance;
	}
}
