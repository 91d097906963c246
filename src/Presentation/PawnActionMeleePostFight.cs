/*
 * Handles a pawn pair after a melee exchange. It waits for their fight animations or cavalry
 * movement to stop and then for each surviving pawn to reach idle. It then returns the pawns to
 * the pools of available fighters and may chain a follow-up choreography. SetPawnActionParameters
 * picks which pawns the action covers from the action scope. StartPawnAction decides which sides
 * to wait on and starts the state machine, and UpdatePawnAction moves it forward each tick.
 * OnPawnsReadyToBeCleaned resets both pawns, then ends the action, and OnPawnActionEnd may raise
 * ChainRLUDSChoreographyCreated.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Presentation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMeleePostFight : PawnAction
	{
		/// <summary>
		/// Progress of the post-fight wait. UpdatePawnAction's switch handles only
		/// WaitForNoAnimationFSM, CavalryWaitForMovementEnd and WaitForIdleAnimation.
		/// </summary>
		private enum PawnActionMeleePostFightState
		{
			None,
			Creation,
			WaitForNoAnimationFSM,
			WaitForIdleAnimation,
			CavalryWaitForMovementEnd,
			End = 4
		}

		/// <summary>
		/// Raised from OnPawnActionEnd with the chained choreography created when one side died and
		/// the survivor is available again.
		/// </summary>
		public Action<PawnActionUpdateChainRLUDSChoreography> ChainRLUDSChoreographyCreated;

		/// <summary>
		/// Public and true by default; StartPawnAction and the idle state can clear it. When it is
		/// false the attacker is neither reset nor waited on.
		/// </summary>
		public bool WaitAttacker = true;

		/// <summary>
		/// Same as WaitAttacker, for the defender. The WaitForIdleAnimation state also clears it
		/// once neither side has kills remaining.
		/// </summary>
		public bool WaitDefender = true;

		private PresentationPawn attacker;

		private PresentationPawn defender;

		/// <summary>
		/// True when the attacker exists, has a unit with a pawn list and survives this sequence;
		/// only such a pawn is reset and returned to the available pool.
		/// </summary>
		private bool cleanAttacker;

		private bool cleanDefender;

		private PawnMeleeFightSequence pawnMeleeFightSequence;

		private bool isCavalryChoreography;

		private bool isAttackerInIdle;

		private bool isDefenderInIdle;

		/// <summary>
		/// Fast mode skips the animation reset in OnStart and counts the pawn as already idle in
		/// the WaitForIdleAnimation check.
		/// </summary>
		private bool attackerFastMode;

		private bool defenderFastMode;

		private PresentationUnitsFightData fightData;

		/// <summary>
		/// Kept separate from the base action state so the base class can track its own lifecycle.
		/// </summary>
		private PawnActionMeleePostFightState localPawnActionState;

		public override void CreatePawnAction(PresentationPawn pawn, ActionScope actionScope, PresentationBattle battle, bool blockingAction, bool blocksParent, int groupAction = -1)
		{
			base.CreatePawnAction(pawn, actionScope, battle, blockingAction, blocksParent, groupAction);
			// Leaves Creation, which UpdatePawnAction does not handle, until StartPawnAction picks
			// a waiting state.
			localPawnActionState = PawnActionMeleePostFightState.Creation;
		}

		public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			// The parameters are expected to be PawnActionMeleePostFightParameters, which carry
			// the sequence and the cavalry flag.
			PawnActionMeleePostFightParameters pawnActionMeleePostFightParameters = Parameters as PawnActionMeleePostFightParameters;
			pawnMeleeFightSequence = pawnActionMeleePostFightParameters.PawnMeleeFightSequence;
			isCavalryChoreography = pawnActionMeleePostFightParameters.IsCavalryChoreography;
			fightData = pawnMeleeFightSequence.FightData;
			// A single-side scope tracks only the acting pawn and leaves the other side null, so
			// later checks and cleaning skip that side.
			if (ActionScope == ActionScope.Attacker)
			{
				attacker = pawn;
				defender = null;
			}
			else if (ActionScope == ActionScope.Defender)
			{
				defender = pawn;
				attacker = null;
			}
			else
			{
				// Any other scope covers both pawns of the fight pair.
				attacker = pawnMeleeFightSequence.Pair.AttackerPawn;
				defender = pawnMeleeFightSequence.Pair.DefenderPawn;
			}
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			// A pawn that dies in this sequence is never cleaned, so it is not put back in the
			// available pool.
			cleanAttacker = attacker != null && attacker.PresentationUnit != null && attacker.PresentationUnit.Pawns != null && !pawnMeleeFightSequence.AttackerDies;
			cleanDefender = defender != null && defender.PresentationUnit != null && defender.PresentationUnit.Pawns != null && !pawnMeleeFightSequence.DefenderDies;
			// Also skips waiting on the attacker when its side has no free pawns but still has
			// kills pending while defenders outnumber their remaining kills (not for cavalry).
			// Example: attacker pawns 0, attackers to kill 2, defender pawns 3, defenders to kill
			// 1; 3 > 1, so WaitAttacker becomes false.
			if (!cleanAttacker || (fightData.AttackerAvailablePawns.Count == 0 && fightData.AttackersToKillRemaining > 0 && fightData.DefenderAvailablePawns.Count > fightData.DefendersToKillRemaining && !isCavalryChoreography))
			{
				WaitAttacker = false;
			}
			// Mirror of the attacker rule, with the roles swapped.
			if (!cleanDefender || (fightData.DefenderAvailablePawns.Count == 0 && fightData.DefendersToKillRemaining > 0 && fightData.AttackerAvailablePawns.Count > fightData.AttackersToKillRemaining && !isCavalryChoreography))
			{
				WaitDefender = false;
			}
			// A fake pair that matches exactly this attacker and defender (null for a side outside
			// the scope) puts both sides in fast mode.
			int count = fightData.PawnPairs.Count;
			for (int i = 0; i < count; i++)
			{
				PawnPair pawnPair = fightData.PawnPairs[i];
				if (pawnPair.AttackerPawn == attacker && pawnPair.DefenderPawn == defender && pawnPair.IsFakePair)
				{
					attackerFastMode = true;
					defenderFastMode = true;
					break;
				}
			}
			// When the attacking unit is cavalry, a surviving defender is not waited on for idle.
			if (fightData.AttackerBattleUnit.IsCavalryUnit() && cleanDefender)
			{
				defenderFastMode = true;
			}
			// Only pawns that are both waited on and not in fast mode get their triggers,
			// protection and look-at rotation reset.
			if (WaitAttacker && !attackerFastMode)
			{
				OnStart(attacker);
			}
			if (WaitDefender && !defenderFastMode)
			{
				OnStart(defender);
			}
			// When neither side is waited on, the pawns are cleaned and the action ends inside
			// StartPawnAction.
			if (WaitAttacker || WaitDefender)
			{
				localPawnActionState = ((!isCavalryChoreography) ? PawnActionMeleePostFightState.WaitForNoAnimationFSM : PawnActionMeleePostFightState.CavalryWaitForMovementEnd);
			}
			else
			{
				OnPawnsReadyToBeCleaned();
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			// None and Creation fall to the default branch and throw, so this must run only after
			// StartPawnAction has set a waiting state.
			switch (localPawnActionState)
			{
			case PawnActionMeleePostFightState.WaitForNoAnimationFSM:
				// Stays in this state while any waited pawn still runs an animation FSM.
				if ((WaitAttacker && attacker.IsAnyAnimationFSMRunning()) || (WaitDefender && defender.IsAnyAnimationFSMRunning()))
				{
					break;
				}
				// Each waited pawn is asked to reach idle; the callbacks set isAttackerInIdle and
				// isDefenderInIdle, which the next state polls.
				if (WaitAttacker)
				{
					OnFirstWaitCompleted(attacker, AttackerInIdle);
				}
				if (WaitDefender)
				{
					OnFirstWaitCompleted(defender, DefenderInIdle);
				}
				localPawnActionState = PawnActionMeleePostFightState.WaitForIdleAnimation;
				break;
			// The cavalry variant waits for movement to stop instead of the animation FSMs.
			case PawnActionMeleePostFightState.CavalryWaitForMovementEnd:
				if ((WaitAttacker && attacker.IsMoving(false)) || (WaitDefender && defender.IsMoving(false)))
				{
					break;
				}
				if (WaitAttacker)
				{
					OnFirstWaitCompleted(attacker, AttackerInIdle);
				}
				if (WaitDefender)
				{
					OnFirstWaitCompleted(defender, DefenderInIdle);
				}
				// Both flags are public and can change after start, so with neither left waiting
				// the cleanup runs at once.
				if (WaitAttacker || WaitDefender)
				{
					localPawnActionState = PawnActionMeleePostFightState.WaitForIdleAnimation;
				}
				else
				{
					OnPawnsReadyToBeCleaned();
				}
				break;
			// Finishes once every side is either not waited on, idle, or in fast mode.
			case PawnActionMeleePostFightState.WaitForIdleAnimation:
				// When neither side has kills left, the defender is released from the idle wait
				// and only the attacker is still awaited.
				if (WaitDefender && fightData.AttackersToKillRemaining == 0 && fightData.DefendersToKillRemaining == 0)
				{
					WaitDefender = false;
				}
				if ((!WaitAttacker || isAttackerInIdle || attackerFastMode) && (!WaitDefender || isDefenderInIdle || defenderFastMode))
				{
					OnPawnsReadyToBeCleaned();
				}
				break;
			// Reached for None and Creation, the states before StartPawnAction runs.
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		public override void OnPawnActionEnd()
		{
			// The death checks look only at sides included in the flag-based action scope, and
			// they only log.
			if ((ActionScope & ActionScope.Attacker) != 0 && pawnMeleeFightSequence.AttackerDies && attacker != null && !attacker.IsDead)
			{
				Diagnostics.LogError("Attacker should be dead: {0}", attacker);
			}
			if ((ActionScope & ActionScope.Defender) != 0 && pawnMeleeFightSequence.DefenderDies && defender != null && !defender.IsDead)
			{
				Diagnostics.LogError("Defender should be dead: " + defender);
			}
			PawnActionUpdateChainRLUDSChoreography pawnActionUpdateChainRLUDSChoreography = null;
			// CleanPawn runs before this end call, so a surviving attacker that was cleaned is
			// already in AttackerAvailablePawns. That lets it chain straight into a new
			// choreography for its next fight.
			if (!pawnMeleeFightSequence.AttackerDies && pawnMeleeFightSequence.DefenderDies && fightData.AttackerAvailablePawns.Contains(attacker))
			{
				pawnActionUpdateChainRLUDSChoreography = Presentation.PresentationChoreographyController.CreateChainedChoreography(attacker, ChoreographyRoleType.Attacker, fightData, Parent, GroupAction);
			}
			else if (!pawnMeleeFightSequence.DefenderDies && pawnMeleeFightSequence.AttackerDies && fightData.DefenderAvailablePawns.Contains(defender))
			{
				pawnActionUpdateChainRLUDSChoreography = Presentation.PresentationChoreographyController.CreateChainedChoreography(defender, ChoreographyRoleType.Defender, fightData, Parent, GroupAction);
			}
			// The event is raised only when a chain was created, which needs exactly one side to
			// die.
			if (pawnActionUpdateChainRLUDSChoreography != null)
			{
				ChainRLUDSChoreographyCreated?.Invoke(pawnActionUpdateChainRLUDSChoreography);
			}
			// Called last so the subscribers and the chain creation still see this action as
			// running.
			base.OnPawnActionEnd();
		}

		protected override void OnTimedOut()
		{
			// The battle is notified each time; the error is logged only when the fail-safe
			// lifetime does not end actions.
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + base.ShortPawnActionName + ") has timed out!");
			}
		}

		private void AttackerInIdle(PresentationPawn presentationPawn)
		{
			isAttackerInIdle = true;
		}

		private void DefenderInIdle(PresentationPawn presentationPawn)
		{
			isDefenderInIdle = true;
		}

		private void OnStart(PresentationPawn presentationPawn)
		{
			if (!(presentationPawn == null))
			{
				// Clears pending attack, restart and RLUDS-defense triggers on every fighter
				// sub-pawn so the idle wait is not interrupted by a queued fight animation.
				for (int subPawnIndex = presentationPawn.FighterSubPawnsCount - 1; subPawnIndex >= 0; subPawnIndex--)
				{
					PawnAnimator pawnAnimator = presentationPawn.FighterSubPawns[subPawnIndex].PawnAnimator;
					pawnAnimator.ResetTrigger(AnimationVariableNames.Interrupt);
					pawnAnimator.ResetTrigger(AnimationVariableNames.RestartAttack);
					pawnAnimator.ResetTrigger(AnimationVariableNames.DefenseRLUDS);
				}
				presentationPawn.SetProtectAnimation(ProtectAnimationType.None, false, null);
				presentationPawn.StopRotation(PawnRotationType.LookAtPawn);
			}
		}

		private void OnFirstWaitCompleted(PresentationPawn presentationPawn, PawnActionComplete uponCompletion)
		{
			if (presentationPawn == null)
			{
				return;
			}
			// Restores normal animation speed before waiting, so an earlier speed-up cannot
			// distort the idle wait.
			presentationPawn.ApplyAnimationSpeedMultiplier(1f);
			presentationPawn.UpdateAnimationMetaState(false);
			// A pawn already in attack idle completes at once; otherwise the callback runs when
			// all its sub-pawns reach the idle tag.
			if (!presentationPawn.AttackFSM.IsInAttackIdle)
			{
				presentationPawn.DoWaitForAnimationState(presentationPawn.IdleTag, presentationPawn.SubPawns, uponCompletion);
			}
			else
			{
				uponCompletion?.Invoke(presentationPawn);
			}
		}

		private void OnPawnsReadyToBeCleaned()
		{
			// Only sides that passed the clean check in StartPawnAction are reset; dying or
			// missing pawns are left alone.
			if (cleanAttacker)
			{
				CleanPawn(attacker);
			}
			if (cleanDefender)
			{
				CleanPawn(defender);
			}
			// Releases the fight sequence through the controller after both pawns are reset, then
			// ends the action.
			Presentation.PresentationChoreographyController.PawnsMeleePostFightSequencesPairCleanUp(ref pawnMeleeFightSequence, attacker, defender);
			localPawnActionState = PawnActionMeleePostFightState.CavalryWaitForMovementEnd;
			OnPawnActionEnd();
		}

		/// <summary>
		/// Puts a surviving pawn back into the pending state with no choreography role and returns
		/// it to its side's pool of available pawns.
		/// </summary>
		private void CleanPawn(PresentationPawn pawn)
		{
			if (!(pawn == null))
			{
				pawn.SetCurrentFightSequence(FightType.Pending);
				pawn.ChoreographyRole = ChoreographyRoleType.None;
				List<PresentationPawn> availablePawns = null;
				// A pawn that is neither this action's attacker nor its defender is reset but
				// added to no pool.
				if (pawn == attacker)
				{
					availablePawns = fightData.AttackerAvailablePawns;
				}
				else if (pawn == defender)
				{
					availablePawns = fightData.DefenderAvailablePawns;
				}
				availablePawns?.Add(pawn);
			}
		}
	}
}
