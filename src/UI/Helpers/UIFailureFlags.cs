/*
 * Declares UIFailureFlags, a 64-bit flag set of reasons shown to the player when a UI action
 * cannot be taken. Reasons combine with bitwise OR, so one value can carry several reasons at
 * once.
 */
using System;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Reasons shown to the player why a UI action is not available, one bit each; None means available.
	/// </summary>
	[Flags]
	public enum UIFailureFlags : ulong
	{
		/// <summary>
		/// None is zero, so comparing a value with None or 0 tells whether any reason is set.
		/// HasFlag(None) is true for every value.
		/// </summary>
		None = 0,
		/// <summary>
		/// Each member is 1UL shifted by its own position, from 0 to 42 with no gaps or duplicates,
		/// so every reason owns exactly one bit and 21 bits remain free.
		/// </summary>
		NoAdvantagesBenefit = 1UL << 0,
		NotAMinorFaction = 1UL << 1,
		TargetEmpireMinorFactionAtWar = 1UL << 2,
		MissingPermissionTrade = 1UL << 3,
		AllArtificialWondersClaimed = 1UL << 4,
		EmptySaveName = 1UL << 5,
		ForbiddenCharactersSaveName = 1UL << 6,
		ReservedSaveNamePlusError = 1UL << 7,
		Edition = 1UL << 8,
		NoPrevious = 1UL << 9,
		NoNext = 1UL << 10,
		SettingLocked = 1UL << 11,
		NoPointWarningFlags = 1UL << 12,
		NoUsefulWayToWinFlags = 1UL << 13,
		ContainerProprietaryPart = 1UL << 14,
		Button_NoNextContender = 1UL << 15,
		Button_NoPreviousContender = 1UL << 16,
		NotRebindable = 1UL << 17,
		TradeFailure_NotPossible = 1UL << 18,
		TradeFailure_War = 1UL << 19,
		InitialReligionNotYetAvailable = 1UL << 20,
		NO_HISTORY = 1UL << 21,
		EmptyLobbyIdentifier = 1UL << 22,
		InvalidLobbyIdentifier = 1UL << 23,
		UnknownPolicy = 1UL << 24,
		BadDiplomaticState = 1UL << 25,
		EntityNotFound = 1UL << 26,
		TileNotRevealed = 1UL << 27,
		ShareNotSupported = 1UL << 28,
		ErrorEraDisabled = 1UL << 29,
		IsConnectedWithOtherPlayers = 1UL << 30,
		BattleArmyScreenNextContenderButton_OutOfRange = 1UL << 31,
		/// <summary>
		/// From bit 32 on, the values fit only because the base type is ulong. The 1UL literal
		/// keeps the shift 64-bit, whereas an int 1 &lt;&lt; 32 would wrap to 1.
		/// </summary>
		BattleArmyScreenPreviousContenderButton_OutOfRange = 1UL << 32,
		UIReligionPopupFoundNoOtherReligion = 1UL << 33,
		AlreadyMaxForTier = 1UL << 34,
		AccomplishedWar = 1UL << 35,
		MinorFaction = 1UL << 36,
		ExistingPropositionRunning = 1UL << 37,
		OneStepUpgradeRequired = 1UL << 38,
		ReligionNameInUse = 1UL << 39,
		ReligionNameTooSimilarToAffinity = 1UL << 40,
		ReachedEnd = 1UL << 41,
		ReachedStart = 1UL << 42
	}
}
