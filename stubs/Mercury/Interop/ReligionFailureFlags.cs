// Stand-in for the game's interop type ReligionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum ReligionFailureFlags
	{
		None = 0,
		Atheist = 1 << 0,
		CannotConvertForHomeland = 1 << 1,
		CannotFoundDuplicatedReligion = 1 << 2,
		CannotFoundMoreReligion = 1 << 3,
		CannotReformReligion = 1 << 4,
		EmpireAtWar = 1 << 5,
		EmpireNotAtSharedBelief = 1 << 6,
		EmpirePeaceful = 1 << 7,
		GenerateFailures = 1 << 8,
		LimitedReligionResource = 1 << 9,
		NotAReligionMember = 1 << 10,
		NotEnoughPointsToUseEffect = 1 << 11,
		NotEnoughPropatationSpread = 1 << 12,
		Reformation = 1 << 13,
		ReligionChoiceCausesVassalFavorLoss = 1 << 14,
		ReligionUnlock = 1 << 15,
		RequiredLeaderEmpireDead = 1 << 16,
		Secularism = 1 << 17,
		TenetLockedByReligion = 1 << 18,
		TierRequired = 1 << 19,
	}
}
