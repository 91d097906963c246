// Stand-in for the game's interop type SquadronActionFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum SquadronActionFailureFlags
	{
		None = 0,
		BlitzEnergyMissing = 1 << 0,
		Docking = 1 << 1,
		ExternalUnitOutOfCharge = 1 << 2,
		InsufficientFund = 1 << 3,
		InvalidDestination = 1 << 4,
		InvalidTarget = 1 << 5,
		IsControlledByAi = 1 << 6,
		IsControlledByHuman = 1 << 7,
		IsOutOfOperationalEffect = 1 << 8,
		MovementTileNotAttackable = 1 << 9,
		NoTarget = 1 << 10,
		NoTargets = 1 << 11,
		NotCompatibleUnit = 1 << 12,
		NotEnoughHealth = 1 << 13,
		NotEnoughMoney = 1 << 14,
		NotEnoughStrategics = 1 << 15,
		NotEnoughTurn = 1 << 16,
		NotInRange = 1 << 17,
		OnlyAvailableForSingleUnit = 1 << 18,
		PositionNotVisible = 1 << 19,
		ProjectSupressed = 1 << 20,
		RequireAppropriateUnitFlavour = 1 << 21,
		RestrictedUsage = 1 << 22,
		SquadronNotExistOrDead = 1 << 23,
		WarRequired = 1 << 24,
		YetToTrigger = 1 << 25,
		ZOCProtected = 1 << 26,
	}
}
