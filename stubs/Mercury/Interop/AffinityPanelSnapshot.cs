// Stand-in for the game's interop type AffinityPanelSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AffinityPanelSnapshot : Snapshot<AffinityPanelSnapshot.Data>
	{
		public partial class Data
		{
			public Cyrotor.Mercury.Interop.BuilderAffinityInfo BuilderAffinityInfo;

			public object CulturalAffinityInfo;

			public object ExpansionistAffinityInfo;

			public Cyrotor.Mercury.Interop.FarmerAffinityInfo FarmerAffinityInfo;

			public object LastSettlementEmpireIndex;

			public object LastSettlementGuid;

			public Cyrotor.Mercury.Interop.MerchantAffinityInfo MerchantAffinityInfo;

			public object MilitaristAffinityInfo;

			public bool NumberOfSettlementsInIndustryMode;

			public bool NumberOfSettlementsInScienceMode;

			public Cyrotor.Mercury.Interop.ScientistAffinityInfo ScientistAffinityInfo;

		}

		public static object Snapshot;

	}
}
