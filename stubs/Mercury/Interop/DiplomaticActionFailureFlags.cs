// Stand-in for the game's interop type DiplomaticActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum DiplomaticActionFailureFlags
	{
		None = 0,
		AnActiveDiplomaticDealMustBeAvailable = 1 << 0,
		CanAcceptProposal = 1 << 1,
		CanBreakProposal = 1 << 2,
		CanCancelProposal = 1 << 3,
		CanRejectProposal = 1 << 4,
		CanSendProposal = 1 << 5,
		CanSendPropositionAllianceTreaty = 1 << 6,
		CanSendPropositionAntiquityWarBreakTreaty = 1 << 7,
		CanSendPropositionArmisticeTreaty = 1 << 8,
		CanSendPropositionNonAggressionTreaty = 1 << 9,
		CanSendPropositionPeaceTreaty = 1 << 10,
		CantHaveStrategicResource = 1 << 11,
		DiplomaticActionAlreadyOneProposal = 1 << 12,
		DiplomaticActionNoRemainingInfluence = 1 << 13,
		DiplomaticActionOnCooldown = 1 << 14,
		FormalWarIsNoMoreAllowed = 1 << 15,
		NotAValidStateToEnterInFailure = 1 << 16,
		NotEnoughMoney = 1 << 17,
		NotEnoughResearchPower = 1 << 18,
		SurpriseWarIsNoMoreAllowed = 1 << 19,
		TargetedEmpireIsDead = 1 << 20,
		TreatyAlreadySent = 1 << 21,
		YouAreAlreadyDeclaringFormalWar = 1 << 22,
		YouAreAlreadyInAnyMasterSlaveRelation = 1 << 23,
		YouAreAlreadyInTheDesiredStateType = 1 << 24,
		YouAreInWarAndCannotProposeWhileAtWar = 1 << 25,
		YouAreNotFormaAlliantWithAlliantAssignedToTheMajorVictoryType = 1 << 26,
		YouAreNotOnPeaceWithThisEmpire = 1 << 27,
		YouCannotHaveAnyAllianceRight = 1 << 28,
	}
}
