// Stand-in for the game's interop type SquadronActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SquadronActionType
	{
		None = 0,
		AirStrike = 1,
		CenterCamera = 2,
		Count = 3,
		Disband = 4,
		DisbandUnits = 5,
		Donate = 6,
		Fly = 7,
		FlyTo = 8,
		Heal = 9,
		HealUnits = 10,
		Invalid = 11,
		Kick = 12,
		LaunchAirStrike = 13,
		LaunchBomber = 14,
		LaunchFighterPatrol = 15,
		LaunchMissile = 16,
		LaunchMissileStrike = 17,
		LaunchNuclearBomber = 18,
		LaunchNuclearStrike = 19,
		Merge = 20,
		MissileStrike = 21,
		Move = 22,
		NuclearStrike = 23,
		OrderMissileStrike = 24,
		Promote = 25,
		Refit = 26,
		Rename = 27,
		Split = 28,
		SupplyTransfer = 29,
		TogglePatrol = 30,
		Transfer = 31,
		TransferUnits = 32,
		Upgrade = 33,
		UpgradeUnits = 34,
	}
}
