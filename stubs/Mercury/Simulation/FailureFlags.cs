// Stand-in for the game's simulation type FailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	[Flags]
	public enum FailureFlags : long
	{
		None = 0,
		AbilityOnCooldown = 1L << 0,
		AbilityUnavailable = 1L << 1,
		ActionIsOngoing = 1L << 2,
		ActionNotUnlocked = 1L << 3,
		AssociatedStateNotExists = 1L << 4,
		BlockedByZoneOfControl = 1L << 5,
		CannotStopMovementByZoneOfControl = 1L << 6,
		CantAffordCulture = 1L << 7,
		CantAffordMoney = 1L << 8,
		City = 1L << 9,
		CultureCost = 1L << 10,
		CultureProductionPerTurnTooLow = 1L << 11,
		EmpireMoodTooLow = 1L << 12,
		ExistingQueueItemNotCompatible = 1L << 13,
		G2GGatewayDown = 1L << 14,
		GenerateFailures = 1L << 15,
		GoldCost = 1L << 16,
		HasBewildered = 1L << 17,
		InWar = 1L << 19,
		InsufficientCulture = 1L << 20,
		InsufficientResources = 1L << 21,
		InvalidAffinity = 1L << 22,
		LocalEmpireInCrisis = 1L << 23,
		Locked = 1L << 24,
		MaxActionsReached = 1L << 25,
		MoneyAmount = 1L << 26,
		NotEnoughCultureStock = 1L << 27,
		NotEnoughMoney = 1L << 28,
		NotEnoughPopulation = 1L << 29,
		NotEnoughResource = 1L << 30,
		OccupiedByEnemyZoneOfControl = 1L << 31,
		OfflineGame = 1L << 32,
		ResourceIsUnlockable = 1L << 33,
		SettlementActionOnCooldown = 1L << 34,
		SettlementWouldBeDestroyedBySacrifice = 1L << 35,
		SquadronDealsNoDamage = 1L << 36,
		Success = 1L << 37,
		TerritoryIsSettlementCenter = 1L << 38,
		Undefined = 1L << 39,
	}

	public static class FailureFlagsExtensions
	{
		public static bool HasFlagFast(this FailureFlags value, FailureFlags flag)
		{
			return (value & flag) == flag;
		}
	}
}
