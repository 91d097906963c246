// Stand-in for the game's interop type AffinityPanelSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AffinityPanelSnapshot : Snapshot<AffinityPanelSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.BuilderAffinityInfo BuilderAffinityInfo;

			public Cyrotor.Mercury.Interop.CulturalAffinityInfo CulturalAffinityInfo;

			public Cyrotor.Mercury.Interop.ExpansionistAffinityInfo ExpansionistAffinityInfo;

			public Cyrotor.Mercury.Interop.FarmerAffinityInfo FarmerAffinityInfo;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID LastArmyGuid;

			public int LastSettlementEmpireIndex;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID LastSettlementGuid;

			public Cyrotor.Mercury.Interop.MerchantAffinityInfo MerchantAffinityInfo;

			public Cyrotor.Mercury.Interop.MilitaristAffinityInfo MilitaristAffinityInfo;

			public int NumberOfSettlementsInIndustryMode;

			public int NumberOfSettlementsInScienceMode;

			public Cyrotor.Mercury.Interop.ScientistAffinityInfo ScientistAffinityInfo;
		}

		public void SelectArmy(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
		}

		public void SelectSettlement(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
		}

		public static AffinityPanelSnapshot Snapshot => Snapshots.AffinityPanelSnapshot;
	}
}
