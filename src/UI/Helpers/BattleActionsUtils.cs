/*
 * Works out which failure flags block or hide a battle action in the UI and writes them into a
 * flags value the caller passes by ref. There are three public entry points, one for each kind of
 * subject an action can apply to: a reinforcement participant, a single battle report unit, or a
 * battle contender. Each one resets the flags to None, runs its shared gate checks, and then
 * switches on the action type to one private per-action checker. Most checkers stop at the first
 * failing rule, so the order of checks decides which reason is reported. All state is read from
 * the global game snapshot and the BattleDebug cheat switches at call time.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Holds no state of its own. Calling the same method twice against the same snapshot gives the
	/// same flags, and calling it on a later snapshot can give different ones.
	/// </summary>
	public static class BattleActionsUtils
	{
		/// <summary>
		/// Fills the flags for participant-based reinforcement actions. The local-empire test does
		/// not return early, so a participant of another empire still goes through the per-action
		/// checks. It can therefore end with NotTheLocalEmpire combined with further flags such as
		/// IncorrectBattleState.
		/// </summary>
		public static void FillBattleParticipantReinforcementFailureFlags(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.ParticipantInfo participantInfo, Cyrotor.Mercury.UI.UIBattleActionsType uiBattleActionsType, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			// Overwrites whatever the caller passed in, so flags from an earlier call never carry
			// over into this result.
			failureFlags = UIBattleActionsFailureFlags.None;

			if (participantInfo.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotTheLocalEmpire;
			}

			switch (uiBattleActionsType)
			{
				case UIBattleActionsType.DeployReinforcementUnit:
					FillDeployReinforcementUnit(presentationBattle, ref participantInfo, ref failureFlags);
					break;

				// Any other action type keeps only the local-empire flag, if it was set, and logs
				// a warning instead of adding a failure.
				default:
					Diagnostics.LogWarning($"UIBattleActionsType: '{uiBattleActionsType}' is not handled here.");
					break;
			}
		}

		/// <summary>
		/// Fills the flags for an action on one unit. During ContenderRound, a unit whose empire is
		/// not the one currently playing is rejected unless the ControlOpponentUnits cheat is on.
		/// In every other battle state, ownership is not checked here and is left to the per-action
		/// checks.
		/// </summary>
		public static void FillBattleUnitActionFailureFlags(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.BattleReportUnitInfo battleReportUnitInfo, Cyrotor.Mercury.UI.UIBattleActionsType uiBattleActionsType, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			failureFlags = UIBattleActionsFailureFlags.None;

			if (presentationBattle.CurrentBattleState == PresentationBattleStatus.ContenderRound && presentationBattle.CurrentPlayingEmpireIndex != battleReportUnitInfo.EmpireIndex && !BattleDebug.GetCheat(BattleCheatType.ControlOpponentUnits))
			{
				failureFlags |= UIBattleActionsFailureFlags.NotOwnedUnit;
				// Returns before the switch, so NotOwnedUnit is the only flag reported for an
				// opponent's unit.
				return;
			}

			switch (uiBattleActionsType)
			{
				case UIBattleActionsType.AttackUnit:
					FillAttackUnitFailures(presentationBattle, ref battleReportUnitInfo, ref failureFlags);
					break;
				case UIBattleActionsType.UnitMoveTo:
					FillUnitMoveToFailures(presentationBattle, ref battleReportUnitInfo, ref failureFlags);
					break;
				case UIBattleActionsType.UnitSkipOneRound:
					FillUnitSkipOneRoundFailures(presentationBattle, ref battleReportUnitInfo, ref failureFlags);
					break;
				default:
					// Contender and participant action types that reach this method only produce a
					// warning and leave the flags at None.
					Diagnostics.LogWarning($"UIBattleActionsType: '{uiBattleActionsType}' is not handled here.");
					break;
			}
		}

		/// <summary>
		/// Fills the flags for actions that apply to a whole contender. A null battle yields
		/// NotAvailable at once, and this also keeps every per-action checker below from
		/// dereferencing it.
		/// </summary>
		public static void FillBattleContenderActionFailureFlags(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, Cyrotor.Mercury.UI.UIBattleActionsType uiBattleActionsType, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			failureFlags = UIBattleActionsFailureFlags.None;

			if (presentationBattle is null)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			// LocateCapturePoint skips the ownership and role gates, so it is evaluated for any
			// contender, including opponents and contenders whose role is None.
			if (uiBattleActionsType != UIBattleActionsType.LocateCapturePoint)
			{
				// A contender of another empire returns here, so none of its action-specific
				// reasons are computed.
				if (presentationBattleContender.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					failureFlags |= UIBattleActionsFailureFlags.NotTheLocalEmpire;
					return;
				}

				// Role None passes the local-empire test but is still stopped here. For example, a
				// local empire whose contender has no battle role gets only NotABattleContender.
				if (presentationBattleContender.Role == BattleGroupRoleType.None)
				{
					failureFlags |= UIBattleActionsFailureFlags.NotABattleContender;
					return;
				}
			}

			switch (uiBattleActionsType)
			{
				case UIBattleActionsType.AbandonCity:
					FillAbandonCityFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.AbandonSiege:
					FillAbandonSiegeFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.InstantResolveBattle:
					FillInstantResolveBattleFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.AutomaticBattle:
					FillAutomaticBattleFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.AutomaticReinforcementDeployment:
					FillAutomaticReinforcementDeploymentFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.AutomaticReinforcementSelection:
					FillAutomaticReinforcementSelectionFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.ConfirmBattle:
					FillConfirmBattleFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.ContinueSiege:
					FillContinueSiegeFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.EndDeployment:
					FillEndDeploymentFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.EndRound:
					FillEndRoundFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.EndureSiege:
					FillEndureSiegeFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.LaunchSiegeAttack:
					FillLaunchSiegeAttackFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.LaunchSiegeSortie:
					FillLaunchSiegeSortieFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.LocateCapturePoint:
					FillLocateCapturePointFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.RetreatFromBattle:
					FillRetreatFromBattleFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				case UIBattleActionsType.SelectNextIdleUnit:
					FillSelectNextIdleUnitFailures(presentationBattle, ref presentationBattleContender, ref failureFlags);
					break;

				// Units actions are handled in FillBattleUnitActionFailureFlags
				case UIBattleActionsType.AttackUnit:
				case UIBattleActionsType.UnitMoveTo:
				case UIBattleActionsType.UnitSkipOneRound:
					// Unit actions that reach this method leave the flags at None after the error
					// log, so the caller has to send them to the unit entry point to get real
					// flags.
					Diagnostics.LogError($"UIBattleActionsType: '{uiBattleActionsType}' is not handled here. Use FillBattleUnitActionFailureFlags instead.");
					break;

				// Participant actions are handled in FillBattleParticipantReinforcementFailureFlags
				case UIBattleActionsType.DeployReinforcementUnit:
					// The same holds for the participant action: the flags stay None here, and
					// only the participant entry point evaluates it.
					Diagnostics.LogError($"UIBattleActionsType: '{uiBattleActionsType}' is not handled here. Use FillBattleParticipantReinforcementFailureFlags instead.");
					break;

				case UIBattleActionsType.None:
					// None is treated as a caller error and is logged at error level rather than
					// as a warning.
					Diagnostics.LogError($"UIBattleActionsType: '{uiBattleActionsType}' should not be used.");
					break;

				default:
					Diagnostics.LogWarning($"UIBattleActionsType: '{uiBattleActionsType}' is not handled here.");
					break;
			}
		}

		/// <summary>
		/// Abandoning the city needs three things: a siege record, the Sieging state, and the
		/// contender being the siege's defender. A negative SiegeInfoIndex means the battle has no
		/// siege.
		/// </summary>
		private static void FillAbandonCityFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			// This test has to come before the array read below, because that read uses
			// SiegeInfoIndex as its index.
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != Mercury.Presentation.PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			// Takes a reference into the snapshot's siege array, so the empire indices are read
			// without copying the entry.
			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			if (presentationBattleContender.EmpireIndex != siegeInfo.DefenderEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}
		}

		/// <summary>
		/// Uses the same gates as abandoning the city, but only the besieger may abandon the siege.
		/// </summary>
		private static void FillAbandonSiegeFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != Mercury.Presentation.PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			// Compares against the besieger rather than the defender. For example, the defending
			// empire gets WrongContender here even while the battle is in the Sieging state.
			if (presentationBattleContender.EmpireIndex != siegeInfo.BesiegerEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}
		}

		/// <summary>
		/// Instant resolution is only offered while the battle waits for confirmations, and only
		/// until this contender has confirmed. This is the same rule that ConfirmBattle uses.
		/// </summary>
		private static void FillInstantResolveBattleFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.WaitingConfirmation)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			// A contender that has already confirmed gets BattleAlreadyConfirmed even though the
			// state is still WaitingConfirmation.
			if (presentationBattle.HasContenderConfirmed(presentationBattleContender.EmpireIndex))
			{
				failureFlags |= UIBattleActionsFailureFlags.BattleAlreadyConfirmed;
				return;
			}
		}

		/// <summary>
		/// Relies on the declared order of PresentationBattleStatus. Every state from Deployment
		/// through ContenderRound passes. Outside that range, only WaitForTurnBegin is also
		/// accepted. Reordering or inserting enum members changes which states allow this action.
		/// </summary>
		private static void FillAutomaticBattleFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if  (presentationBattle.CurrentBattleState < PresentationBattleStatus.Deployment || (presentationBattle.CurrentBattleState > PresentationBattleStatus.ContenderRound))
			{
				if (presentationBattle.CurrentBattleState != PresentationBattleStatus.WaitForTurnBegin)
				{
					failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
					return;
				}
			}
		}

		/// <summary>
		/// The only gate is that the contender belongs to the local empire. No battle state is
		/// checked, so the action can pass in any state.
		/// </summary>
		private static void FillAutomaticReinforcementSelectionFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattleContender.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotTheLocalEmpire;
				return;
			}
		}

		/// <summary>
		/// Has the same single local-empire gate as automatic reinforcement selection, again with
		/// no battle-state condition.
		/// </summary>
		private static void FillAutomaticReinforcementDeploymentFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattleContender.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotTheLocalEmpire;
				return;
			}
		}

		/// <summary>
		/// Confirming needs the WaitingConfirmation state and a contender that has not confirmed
		/// yet, so a second confirmation by the same empire is reported as BattleAlreadyConfirmed.
		/// </summary>
		private static void FillConfirmBattleFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.WaitingConfirmation)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			if (presentationBattle.HasContenderConfirmed(presentationBattleContender.EmpireIndex))
			{
				failureFlags |= UIBattleActionsFailureFlags.BattleAlreadyConfirmed;
				return;
			}
		}

		/// <summary>
		/// Continuing the siege is a besieger-only action, and it uses the same siege-record and
		/// Sieging-state gates as the other siege actions.
		/// </summary>
		private static void FillContinueSiegeFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != Mercury.Presentation.PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			if (presentationBattleContender.EmpireIndex != siegeInfo.BesiegerEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}
		}

		/// <summary>
		/// Accepts three deployment-related states but checks them in two steps. The first rejects
		/// everything outside the set, and the second separates out DeployingParticipants.
		/// </summary>
		private static void FillEndDeploymentFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.DeployingParticipants && presentationBattle.CurrentBattleState != PresentationBattleStatus.Deployment && presentationBattle.CurrentBattleState != PresentationBattleStatus.DeploymentAcknowledge)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			// DeployingParticipants passes the state test but is reported as WaitingForPlacement,
			// which gives a distinct reason from IncorrectBattleState.
			if (presentationBattle.CurrentBattleState == PresentationBattleStatus.DeployingParticipants)
			{
				failureFlags |= UIBattleActionsFailureFlags.WaitingForPlacement;
				return;
			}

			// Whether this empire may end its deployment is decided by the battle itself. A false
			// answer is reported as ContenderDoesNotNeedDeployment.
			if (!presentationBattle.CanEndDeployment(presentationBattleContender.EmpireIndex))
			{
				failureFlags |= UIBattleActionsFailureFlags.ContenderDoesNotNeedDeployment;
				return;
			}

			// Checked last, so a contender under forced AI control is only reported this way once
			// every state and deployment condition holds.
			if (presentationBattleContender.ForceAIControl)
			{
				failureFlags |= UIBattleActionsFailureFlags.ContenderNotControlledByPlayer;
				return;
			}
		}

		/// <summary>
		/// Ending the round needs ContenderRound, player control, and that the contender is the one
		/// currently playing, unless the ControlOpponentUnits cheat is on.
		/// </summary>
		private static void FillEndRoundFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			// Comes before the turn test, so a forced-AI contender gets
			// ContenderNotControlledByPlayer even during its own turn.
			if (presentationBattleContender.ForceAIControl)
			{
				failureFlags |= UIBattleActionsFailureFlags.ContenderNotControlledByPlayer;
				return;
			}

			if (presentationBattle.CurrentPlayingEmpireIndex != presentationBattleContender.EmpireIndex && !BattleDebug.GetCheat(BattleCheatType.ControlOpponentUnits))
			{
				failureFlags |= UIBattleActionsFailureFlags.NotOwnedUnit;
				return;
			}
		}

		/// <summary>
		/// Enduring the siege is a defender-only action behind the same siege-record and
		/// Sieging-state gates.
		/// </summary>
		private static void FillEndureSiegeFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != Mercury.Presentation.PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			if (presentationBattleContender.EmpireIndex != siegeInfo.DefenderEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}
		}

		/// <summary>
		/// Launching the siege attack is a besieger-only action behind the same siege gates.
		/// </summary>
		private static void FillLaunchSiegeAttackFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != Mercury.Presentation.PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			if (presentationBattleContender.EmpireIndex != siegeInfo.BesiegerEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}
		}

		/// <summary>
		/// A sortie belongs to the defender and also needs combat strength. Passing the siege and
		/// contender gates is not enough on its own.
		/// </summary>
		private static void FillLaunchSiegeSortieFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != Mercury.Presentation.PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			if (presentationBattleContender.EmpireIndex != siegeInfo.DefenderEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}

			// The strength is summed from the contender's participants as a FixedPoint. Zero or
			// less, for example when no participant contributes strength, gives NoUnitAvailable.
			if (presentationBattleContender.GetCombatStrengthFromParticipants() <= FixedPoint.Zero)
			{
				failureFlags |= UIBattleActionsFailureFlags.NoUnitAvailable;
				return;
			}
		}

		private static void FillLocateCapturePointFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			// A null capture-point array counts as length 0, so a null array and an empty array
			// both yield NotAvailable. No state or ownership is involved.
			if ((presentationBattle.Arena.CapturePoints?.Length ?? 0) <= 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}
		}

		/// <summary>
		/// Retreat tests the confirmation first, so a contender that has already confirmed gets
		/// BattleAlreadyConfirmed whatever the battle state is. After that it needs Sieging and the
		/// besieger's empire.
		/// </summary>
		private static void FillRetreatFromBattleFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.HasContenderConfirmed(presentationBattleContender.EmpireIndex))
			{
				failureFlags |= UIBattleActionsFailureFlags.BattleAlreadyConfirmed;
				return;
			}

			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.Sieging)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			ref var siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];

			if (presentationBattleContender.EmpireIndex != siegeInfo.BesiegerEmpireIndex)
			{
				failureFlags |= UIBattleActionsFailureFlags.WrongContender;
				return;
			}
		}

		/// <summary>
		/// Selecting the next idle unit needs ContenderRound and the contender's own turn, unless
		/// the cheat applies. The contender also needs at least one idle unit.
		/// </summary>
		private static void FillSelectNextIdleUnitFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Presentation.PresentationBattleContender presentationBattleContender, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			if (presentationBattle.CurrentPlayingEmpireIndex != presentationBattleContender.EmpireIndex && !BattleDebug.GetCheat(BattleCheatType.ControlOpponentUnits))
			{
				failureFlags |= UIBattleActionsFailureFlags.NotOwnedUnit;
				return;
			}

			// A count of zero gives NoIdleUnit, and any positive count passes.
			if (presentationBattleContender.GetNumberOfIdleUnits() == 0)
			{
				failureFlags |= UIBattleActionsFailureFlags.NoIdleUnit;
				return;
			}
		}

		/// <summary>
		/// Ownership was already settled by the unit entry point. This checks ContenderRound, then
		/// a turn that is not finished, then the ability to attack.
		/// </summary>
		private static void FillAttackUnitFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.BattleReportUnitInfo battleReportUnitInfo, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			if (battleReportUnitInfo.IsTurnFinished)
			{
				failureFlags |= UIBattleActionsFailureFlags.UnitTurnFinished;
				return;
			}

			// The UnitHasNoMaxMove cheat also lifts the CanAttack restriction, but it does not
			// lift the finished-turn check above it.
			if (!battleReportUnitInfo.CanAttack && !BattleDebug.GetCheat(BattleCheatType.UnitHasNoMaxMove))
			{
				failureFlags |= UIBattleActionsFailureFlags.CannotAttack;
				return;
			}
		}

		/// <summary>
		/// Unlike attacking, moving is also allowed in the Deployment state. Because the entry
		/// point checks ownership only during ContenderRound, a move during Deployment is never
		/// rejected for ownership.
		/// </summary>
		private static void FillUnitMoveToFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.BattleReportUnitInfo battleReportUnitInfo, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.Deployment && presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			if (battleReportUnitInfo.IsTurnFinished)
			{
				failureFlags |= UIBattleActionsFailureFlags.UnitTurnFinished;
				return;
			}

			// The UnitHasNoMaxMove cheat overrides CanMove. With the cheat on, for example, a unit
			// that reports CanMove false still passes if its turn is not finished.
			if (!battleReportUnitInfo.CanMove && !BattleDebug.GetCheat(BattleCheatType.UnitHasNoMaxMove))
			{
				failureFlags |= UIBattleActionsFailureFlags.CannotMove;
				return;
			}
		}

		/// <summary>
		/// Skipping a round only needs ContenderRound and a unit whose turn is not finished. There
		/// is no capability test.
		/// </summary>
		private static void FillUnitSkipOneRoundFailures(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.BattleReportUnitInfo battleReportUnitInfo, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			if (battleReportUnitInfo.IsTurnFinished)
			{
				failureFlags |= UIBattleActionsFailureFlags.UnitTurnFinished;
				return;
			}
		}

		/// <summary>
		/// Participants with role None or Owner get NotAvailable. After that come the state test
		/// and the ownership test, which can be bypassed by the cheat.
		/// </summary>
		private static void FillDeployReinforcementUnit(Cyrotor.Mercury.Presentation.PresentationBattle presentationBattle, ref Cyrotor.Mercury.Interop.ParticipantInfo participantInfo, ref Cyrotor.Mercury.UI.UIBattleActionsFailureFlags failureFlags)
		{
			if (participantInfo.ParticipantRole == Mercury.Simulation.ParticipantRole.None || participantInfo.ParticipantRole == Mercury.Simulation.ParticipantRole.Owner)
			{
				failureFlags |= UIBattleActionsFailureFlags.NotAvailable;
				return;
			}

			if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
			{
				failureFlags |= UIBattleActionsFailureFlags.IncorrectBattleState;
				return;
			}

			if (presentationBattle.CurrentPlayingEmpireIndex != participantInfo.EmpireIndex && !BattleDebug.GetCheat(BattleCheatType.ControlOpponentUnits))
			{
				failureFlags |= UIBattleActionsFailureFlags.NotOwnedUnit;
				return;
			}
			// This test and the next one do not return, so a participant can end with both
			// NoUnitAvailable and DeploymentLocationNotEmpty set.
			if (participantInfo.AreAllUnitsDeployedOrDead())
			{
				failureFlags |= UIBattleActionsFailureFlags.NoUnitAvailable;
			}

			// Looks up a unit on the participant's tile. The spot counts as occupied only when
			// that unit's state is Available, so a tile holding a unit in any other state does not
			// add this flag.
			if (presentationBattle.Arena.TryGetUnitAt(new Mercury.WorldPosition(participantInfo.TileIndex), out var unitAtLocation) && unitAtLocation.BattleUnitInfo.BattleUnitState == Mercury.Simulation.BattleUnitState.Available)
			{
				failureFlags |= UIBattleActionsFailureFlags.DeploymentLocationNotEmpty;
			}
		}

		/// <summary>
		/// Combines five flags into one mask named as the default hiding set. A bitwise AND with a
		/// result, for example (failureFlags &amp; DefaultHidingFailureFlags) != 0, is true when
		/// the result carries any of them.
		/// </summary>
		public static readonly Cyrotor.Mercury.UI.UIBattleActionsFailureFlags DefaultHidingFailureFlags = UIBattleActionsFailureFlags.NotAvailable | UIBattleActionsFailureFlags.IncorrectBattleState | UIBattleActionsFailureFlags.WrongLocalPlayer | UIBattleActionsFailureFlags.NotABattleContender | UIBattleActionsFailureFlags.NotTheLocalEmpire;

		/// <summary>
		/// Extends the default mask with NoUnitAvailable for reinforcement deployment. Static field
		/// initializers run in textual order, so this field depends on DefaultHidingFailureFlags
		/// being declared and initialized above it.
		/// </summary>
		public static UIBattleActionsFailureFlags DeployReinforcementUnitHidingFailureFlags = DefaultHidingFailureFlags | UIBattleActionsFailureFlags.NoUnitAvailable;
	}
}
