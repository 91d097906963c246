// Stand-in for the game's interop type ArmyActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum ArmyActionFailureFlags
	{
		None = 0,
		CannotAttackWithoutGuns = 1 << 0,
		CannotBeLand = 1 << 1,
		CannotControlMilitaryForce = 1 << 2,
		CannotParticipateInMilitaryConflict = 1 << 3,
		EmpireAtWar = 1 << 4,
		EmpireIsDead = 1 << 5,
		ExternalUnitOutOfCharge = 1 << 6,
		FirstFailureFlags = 1 << 7,
		Impossible = 1 << 8,
		InCombat = 1 << 9,
		InvalidActionZoneRange = 1 << 10,
		InvalidTileNotVisible = 1 << 11,
		MovementTileNotBombardable = 1 << 12,
		NoValidTarget = 1 << 13,
		NotActionRelated = 1 << 14,
		NotFocusedUnitForActions = 1 << 15,
		OK = 1 << 16,
		Outer1 = 1 << 17,
		SecondFailureFlags = 1 << 18,
		TargetNotVisible = 1 << 19,
		TargetTransformInvalid = 1 << 20,
		UnitIsAutomated = 1 << 21,
		WorldPositionNotVisible = 1 << 22,
	}
}
