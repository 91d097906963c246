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
		LimitedReligionResource = 1 << 8,
		NotAReligionMember = 1 << 9,
		NotEnoughPointsToUseEffect = 1 << 10,
		NotEnoughPropatationSpread = 1 << 11,
		Reformation = 1 << 12,
		ReligionChoiceCausesVassalFavorLoss = 1 << 13,
		ReligionUnlock = 1 << 14,
		RequiredLeaderEmpireDead = 1 << 15,
		Secularism = 1 << 16,
		TenetLockedByReligion = 1 << 17,
		TierRequired = 1 << 18,
	}
}
