// Stand-in for the game's interop type SurrenderDemandInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SurrenderDemandInfo
	{
		public object DemandGain;

		public object DemandGainType;

		public int DemandIndex;

		public bool Included;

		public Cyrotor.FixedPoint NumberOfGrievances;

		public Cyrotor.FixedPoint WarCostPerGrievance;

	}
}
