// Stand-in for the game's interop type TreatyStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TreatyStatus
	{
		None = 0,
		AwaitingFilling = 1,
		Cancelled = 2,
		CounterProposedByOtherEmpire = 3,
		CounteredByOther = 4,
		Expired = 5,
		OnGoingProposition = 6,
		Pending = 7,
		PendingProposition_ExecutableOnlyIfThreeSidesAccept = 8,
		PendingProposition_ExecutableOnlyIfTwoSidesAccept = 9,
		Proposed = 10,
		ProposedByOther = 11,
		ProposedByOtherEmpire = 12,
		ReactivatingProposal = 13,
		Received = 14,
		Rejected = 15,
		RenewalRequested = 16,
		Requested = 17,
		Sent = 18,
		Valid = 19,
		WaitingForConfirmation = 20,
		WaitingForEmpireSignature = 21,
		WaitingForProposal = 22,
		WaitingForValidation = 23,
	}
}
