// Stand-in for the game's interop type DiplomaticRelationDetailInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticRelationDetailInfo
	{
		public Cyrotor.Mercury.Interop.DiplomaticActionInfo[] ActionInfo;

		public Cyrotor.Mercury.Interop.Agreements Agreements;

		public Cyrotor.Mercury.Interop.CrisisInfo CrisisInfo;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticStateType CurrentState;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Data.AI.DiplomaticLogEntry> DiplomaticLogEntries;

		public Cyrotor.Mercury.Interop.DiplomaticGrievanceActionInfo[] GrievanceActionInfo;

		public Cyrotor.Mercury.Interop.Agreements HighestAgreements;

		public int IndexOfLocalAvailableGrievance(int arg0)
		{
			return default(int);
		}

		public bool[] IsLocalDemandValidPerDemandIndex;

		public bool[] IsLocalGrievanceValidPerGrievanceIndex;

		public bool[] IsOtherDemandValidPerDemandIndex;

		public bool[] IsOtherGrievanceValidPerGrievanceIndex;

		public Cyrotor.Mercury.Interop.AvailableGrievanceCollection LocalAvailableGrievances;

		public int LocalCrisisEmpireIndex;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.DiplomaticDemandInfo> LocalDemandInfo;

		public int LocalEmpireIndex;

		public Cyrotor.Mercury.Interop.DiplomaticMoralInfo LocalEmpireMoral;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.DiplomaticGrievanceInfo> LocalGrievanceInfo;

		public Cyrotor.FixedPoint LocalObsoleteDemandGain;

		public Cyrotor.FixedPoint LocalOnGoingDemandMoralGain;

		public Cyrotor.Mercury.Interop.OnGoingDemandCollection LocalOnGoingDemands;

		public Cyrotor.Mercury.Interop.Agreements LowestAgreements;

		public Cyrotor.Mercury.Interop.AvailableGrievanceCollection OtherAvailableGrievances;

		public int OtherCrisisEmpireIndex;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.DiplomaticDemandInfo> OtherDemandInfo;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Interop.DiplomaticMoralInfo OtherEmpireMoral;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.DiplomaticGrievanceInfo> OtherGrievanceInfo;

		public Cyrotor.FixedPoint OtherObsoleteDemandGain;

		public Cyrotor.FixedPoint OtherOnGoingDemandMoralGain;

		public Cyrotor.Mercury.Interop.OnGoingDemandCollection OtherOnGoingDemands;

		public Cyrotor.Mercury.Interop.SurrenderProposition SurrenderProposition;

		public int SurrenderPropositionIndex;

		public Cyrotor.Mercury.Data.AI.DiplomaticTransactionCollection Transactions;

		public Cyrotor.Mercury.Interop.TreatyInfo TreatyInfo;

		public Cyrotor.Mercury.Interop.TreatyUpdateInfo[] TreatyUpdateInfoPerTreatyType;

		public Cyrotor.Mercury.Interop.UpgradeAgreementProposition UpgradeAgreementProposition;

		public Cyrotor.Mercury.Interop.Agreements[] UpgradedAgreementsPerCategory;
	}
}
