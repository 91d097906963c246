// Stand-in for the game's interop type SettlementActionType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SettlementActionType
	{
		None = 20,
		AbsorbCity = 5,
		AcquireTerritory = 2,
		Assimilate = 3,
		AttachSettlement = 4,
		AttachTerritory = 8,
		AttachTerritoryToCity = 6,
		BanishPopulation = 7,
		ChangeCapital = 1,
		DetachFragment = 9,
		Inquisition = 11,
		LaunchInquisition = Inquisition,
		LiberateSettlement = 13,
		MergeSettlements = 14,
		Patronize = 15,
		Persecute = 16,
		Procession = 17,
		RaiseReservists = 18,
		Rename = RenameSettlement,
		RenameSettlement = 0,
		SacrificePopulation = 21,
		SettlementActionTypeEvolveOutpostToCity = 22,
		StartProcession = Procession,
		ToggleMoneyMode = 24,
		ToggleResearchMode = 25,
	}

	public static class SettlementActionTypeExtensions
	{
		public static Cyrotor.Mercury.Simulation.FailureFlags GetCooldownFailureFlag(this SettlementActionType settlementActionType)
		{
			return Cyrotor.Mercury.Simulation.FailureFlags.SettlementActionOnCooldown;
		}
	}
}
