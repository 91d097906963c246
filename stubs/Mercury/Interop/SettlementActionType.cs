// Stand-in for the game's interop type SettlementActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SettlementActionType
	{
		None = 0,
		AbsorbCity = 1,
		AcquireTerritory = 2,
		Assimilate = 3,
		AttachSettlement = 4,
		AttachTerritory = 5,
		AttachTerritoryToCity = 6,
		BanishPopulation = 7,
		ChangeCapital = 8,
		DetachFragment = 9,
		Inquisition = 10,
		LaunchInquisition = 11,
		LiberateSettlement = 12,
		MergeSettlements = 13,
		Patronize = 14,
		Persecute = 15,
		Procession = 16,
		RaiseReservists = 17,
		Rename = 18,
		RenameSettlement = 19,
		SacrificePopulation = 20,
		SettlementActionTypeEvolveOutpostToCity = 21,
		StartProcession = 22,
		ToggleMoneyMode = 23,
		ToggleResearchMode = 24,
	}
}
