// Stand-in for the game's interop type PathArmyAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum PathArmyAction
	{
		None = 0,
		AdvancedCityDeployCursor = 1 << 0,
		AirportStrike = 1 << 1,
		Attack = 1 << 2,
		CutForest = 1 << 3,
		EmpireAttack = 1 << 4,
		Flags_Camp = 1 << 5,
		Flags_Settle = 1 << 6,
		Flags_SettleOrForceConnect = 1 << 7,
		Fly = 1 << 8,
		JoinBattle = 1 << 9,
		Move = 1 << 10,
		Ransack = 1 << 11,
		SettleCampCursor = 1 << 12,
		SettleCityCursor = 1 << 13,
		Siege = 1 << 14,
		StealTerritory = 1 << 15,
		TransferUnit = 1 << 16,
		Unavailable = 1 << 17,
		Bombard = 1 << 18,
	}
}
