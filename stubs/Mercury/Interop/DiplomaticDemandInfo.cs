// Stand-in for the game's interop type DiplomaticDemandInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticDemandInfo
	{
		public Cyrotor.Mercury.Interop.DiplomaticGrievanceCategory Category;

		public Cyrotor.Mercury.Interop.DemandGain DemandGain;

		public Cyrotor.Mercury.Interop.DemandGainType DemandGainType;

		public Cyrotor.Mercury.Interop.DiplomaticGrievanceType GrievanceType;

		public int MyEmpireIndex;

		public int OtherEmpireIndex;

		public int PoolAllocationIndex;

		public object Validity;
	}
}
