// Stand-in for the game's interop type DiplomaticRelationSummaryInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct DiplomaticRelationSummaryInfo
	{
		public DiplomaticRelationSummaryInfo()
		{
			this = (DiplomaticRelationSummaryInfo)Snapshot.Blank(this);
		}

		public Cyrotor.Mercury.Interop.Agreements Agreements;

		public bool AnyDemand;

		public bool AnyEliminated()
		{
			return this.OtherIsEliminated || this.CurrentState == Cyrotor.Mercury.Data.Simulation.DiplomaticStateType.LocalEmpireEliminated;
		}

		public bool AnyGrievance;

		public Cyrotor.Mercury.Interop.CrisisInfo CrisisInfo;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticStateType CurrentState;

		public Cyrotor.FixedPoint DeclareFormalWarMoralThreshold;

		public Cyrotor.FixedPoint DeclareSurpriseWarMoralThreshold;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticStateType FeedbackedStateType;

		public bool IsForcedSurrenderPending;

		public bool IsFullyKnown()
		{
			return default(bool);
		}

		public bool IsKnownByOwner()
		{
			return this.OwnerKnowsOther;
		}

		public bool IsNearEndWar()
		{
			return default(bool);
		}

		public bool IsOtherSurrenderPropositionPending;

		public int NumberOfTurnsBeforeCanProposeAgain;

		public int OtherAIBehaviourStateChangeDate;

		public Cyrotor.Mercury.Data.AI.RelationTendency OtherAIRelationTendency;

		public float OtherAISuperiorityScore;

		public int OtherAITransitioningStates;

		public Cyrotor.Mercury.Data.AI.AIBehaviourState OtherCurrentAIBehaviourState;

		public int OtherEmpireIndex;

		public int OtherEmpireLiegeIndex;

		public int OtherEmpireVassalsCount;

		public int[] OtherEmpireVassalsIndices;

		public Cyrotor.Mercury.Data.AI.DiplomaticScoreModifierEntry[] OtherFeedbackEntries;

		public bool OtherIsEliminated;

		public int OtherPreviousAIBehaviourState;

		public int OwnerEmpireIndex;

		public bool OwnerIsLiege;

		public bool OwnerKnowsOther;

		public Cyrotor.Mercury.Interop.TreatyInfo TreatyInfo;

		public Cyrotor.Mercury.Interop.UpgradeAgreementProposition UpgradeAgreementProposition;
	}
}
