// Stand-in for the game's interop type AllSettlementsWindowSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AllSettlementsWindowSnapshot : Snapshot<AllSettlementsWindowSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int[] AdjacentSettlementInfoIndices;

			public Cyrotor.Mercury.Simulation.ConstructionFailureFlags[] EmpireWideConstructionFailureFlagsPerSettlement;

			public Cyrotor.Mercury.Interop.AdvancedSettlementInfo[] LocalSettlementInfo;

			public int LocalSettlementInfoLength;

			public int[] LocalSettlementsCountPerSettlementStatus;

			public Cyrotor.Mercury.Interop.MergeSettlementInfo[] MergeAdjacentTerritoryInfo;

			public int NumberOfAttachableCities;

			public int NumberOfAttachableOutposts;
		}


		public void Start(Cyrotor.StaticString arg0)
		{
			this.Start();
		}

		public void Start(ulong? arg0)
		{
			this.Start();
		}
	}
}
