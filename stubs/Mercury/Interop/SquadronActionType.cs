// Stand-in for the game's interop type SquadronActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SquadronActionType
	{
		None = 32,
		AirStrike = 7,
		CenterCamera = 2,
		Count = 3,
		Disband = 4,
		DisbandUnits = Disband,
		Donate = 23,
		Fly = 1,
		FlyTo = Fly,
		Heal = 9,
		HealUnits = Heal,
		Invalid = 11,
		Kick = 12,
		LaunchAirStrike = AirStrike,
		LaunchBomber = AirStrike,
		LaunchFighterPatrol = TogglePatrol,
		LaunchMissile = MissileStrike,
		LaunchMissileStrike = MissileStrike,
		LaunchNuclearBomber = NuclearStrike,
		LaunchNuclearStrike = NuclearStrike,
		Merge = 20,
		MissileStrike = 8,
		Move = 22,
		NuclearStrike = 6,
		OrderMissileStrike = MissileStrike,
		Promote = 25,
		Refit = 26,
		Rename = 27,
		Split = TransferUnits,
		SupplyTransfer = 29,
		TogglePatrol = 30,
		Transfer = 31,
		TransferUnits = 0,
		Upgrade = 33,
		UpgradeUnits = Upgrade,
	}
}
