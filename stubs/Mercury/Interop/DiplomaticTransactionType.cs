// Stand-in for the game's interop type DiplomaticTransactionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DiplomaticTransactionType
	{
		AgreementMade = 0,
		Badge = 1,
		BadgeEarned = 2,
		BuyResource = 3,
		CallMade = 4,
		ChangeDiplomaticState = 5,
		CounterProposal = 6,
		DemandMade = 7,
		DiplomaticAction = 8,
		DiplomaticAction_ExecuteAccepted = 9,
		DiplomaticAction_ExecuteReceived = 10,
		DiplomaticAction_GrievanceExecution = 11,
		DiplomaticBadge = 12,
		DiplomaticGreeting = 13,
		DiplomaticMood = 14,
		DiplomaticState = 15,
		DirectAction = 16,
		ExternalReportAction = 17,
		ExternalReportReceived = 18,
		FirstAction = 19,
		Greetings = 20,
		GreetingsMade = 21,
		Grievance = 22,
		MoodChange = 23,
		MoodMessage = 24,
		ProposalMade = 25,
		ReactionMade = 26,
		ResourceReceived = 27,
		StateUpdate = 28,
		StatusChanged = 29,
		Trade = 30,
	}
}
