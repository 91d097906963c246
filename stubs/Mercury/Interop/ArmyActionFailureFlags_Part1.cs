// Stand-in for the game's interop type ArmyActionFailureFlags_Part1.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum ArmyActionFailureFlags_Part1 : long
	{
		ArmyAlreadyRented = 1L << 0,
		BlockedByColloquium = 1L << 1,
		DiplomaticConstraintCantInteractInIFW = 1L << 2,
		ExitMinorSpecificErrorDistrictOccupation = 1L << 3,
		ForbiddenToEnterWithEmbarkedSquadron = 1L << 4,
		InsufficientInfluence = 1L << 5,
		InsufficientMoney = 1L << 6,
		InsufficientUnit = 1L << 7,
		InvalidDestination = 1L << 8,
		IsGarrisoned = 1L << 9,
		IsGarrisonedInLoyalty = 1L << 10,
		IsInAttackMode = 1L << 11,
		IsNotValidToClient = 1L << 12,
		IsOffCoolDown = 1L << 13,
		IsRented = 1L << 14,
		Locked = 1L << 15,
		MissingResources = 1L << 16,
		NoEnoughActionPoint = 1L << 17,
		NoExitAvailable = 1L << 18,
		NotActionableByCurrentEmpire = 1L << 19,
		NotBombardTarget = 1L << 20,
		NotEnoughCultureOrMoney = 1L << 21,
		NotEnoughMoney = 1L << 22,
		NotNomadic = 1L << 23,
		NotTurn = 1L << 24,
		Owned = 1L << 25,
		SimulationLag = 1L << 26,
		SoldiersCannotEnterNamedCity = 1L << 27,
		TileNotVisible = 1L << 28,
		TooManySettlements = 1L << 29,
		TrespassingRules = 1L << 30,
		UnableToRenameArmy = 1L << 31,
		UnableToTakeActionWhileInFogOfwar = 1L << 32,
	}
}
