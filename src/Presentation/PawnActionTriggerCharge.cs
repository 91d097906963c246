/*
 * Plays a charge between the acting pawn and a target pawn as a small state machine that
 * UpdatePawnAction advances each frame. StartPawnAction reads the target and the two death flags
 * from PawnActionTriggerChargeParameters. When the runner is to die and the target's fight FSM is
 * still busy, it first waits for that FSM to stop. StartChargeSequence then either has the target
 * strike back at the runner, or starts the runner's charge (or a fallback attack) along with the
 * target's hit reaction. Animation callbacks kill pawns, raise the UI synchronization point and
 * end the action, while WaitForTargetAttack times the runner's death against the target's
 * animation.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using System;
using UnityEngine;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionTriggerCharge : PawnActionWithUISynchronizationPoint
	{
		/// <summary>
		/// The order of members matters: OnTargetHitCompleted compares with &lt;=, so only None and
		/// WaitForStart count as not yet started.
		/// </summary>
		private enum PawnActionTriggerChargeState
		{
			None,
			WaitForStart,
			WaitForTargetAttack,
			WaitForTargetAttackCompletion,
			WaitPreviousAttackEnd,
			WaitForChargeCompletion,
			WaitForNonChargeAttack,
			End
		}

		private PresentationPawn target;
		private bool chargeRunnerDies;
		private bool chargeTargetDies;
		private PresentationUnitsFightData fightData;
		private bool hasTargetAttackStarted;
		private bool hasTargetAttackCompleted;
		/// <summary>
		/// Set once per charge; it picks both the FSM the target strikes back with and the death
		/// timing used in WaitForTargetAttack.
		/// </summary>
		private bool canTargetRLUDS;
		/// <summary>
		/// Set only when the runner dies, so WaitPreviousAttackEnd is entered only with a non-null
		/// FSM.
		/// </summary>
		private AbstractAnimationStateMachine targetFightFSM;
		/// <summary>
		/// Name hash of the target animator's state seen last frame in WaitForTargetAttack; 0 means
		/// none is recorded yet, and it is reset when the target's attack starts.
		/// </summary>
		private int previousAnimationHash;
		private PawnActionTriggerChargeState localPawnActionState;
		
		public override void StartPawnAction()
		{
			base.StartPawnAction();
			// Cleared before any early return so the callbacks and UpdatePawnAction see a fresh
			// state.
			localPawnActionState = PawnActionTriggerChargeState.None;
			hasTargetAttackStarted = false;
			hasTargetAttackCompleted = false;
			targetFightFSM = null;
			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			PawnActionTriggerChargeParameters pawnActionTriggerChargeParameters = Parameters as PawnActionTriggerChargeParameters;
			if (pawnActionTriggerChargeParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			// A pawn without the Charge capability logs an error and ends without touching the
			// target.
			if ((pawn.AnimationCapabilitiesAny & PawnAnimationCapability.Charge) == 0)
			{
				Diagnostics.LogError("[PresentationChoreography] {0} cannot charge!", (object)pawn);
				OnPawnActionEnd();
				return;
			}
			target = pawnActionTriggerChargeParameters.Target;
			chargeRunnerDies = pawnActionTriggerChargeParameters.ChargeRunnerDies;
			chargeTargetDies = pawnActionTriggerChargeParameters.ChargeTargetDies;
			fightData = AttackerBattleUnit.FightData;
			// Only a dying runner needs the target's fight FSM, because only then does the target
			// strike back.
			if (chargeRunnerDies)
			{
				canTargetRLUDS = target.CanRLUDS();
				targetFightFSM = target.GetFightFSM(canTargetRLUDS);
			}
			// If the target is still finishing an earlier fight animation, the counterattack waits
			// for it; otherwise the sequence starts on the next update.
			if (targetFightFSM != null && targetFightFSM.IsRunning)
			{
				localPawnActionState = PawnActionTriggerChargeState.WaitPreviousAttackEnd;
			}
			else
			{
				localPawnActionState = PawnActionTriggerChargeState.WaitForStart;
			}
		}

		public override void OnPawnActionEnd()
		{
			localPawnActionState = PawnActionTriggerChargeState.End;
			// A dying target is left as it is; a surviving one stops turning toward the runner.
			if (target != null && !chargeTargetDies)
			{
				target.StopRotation(PawnRotationType.LookAtPawn);
			}
			base.OnPawnActionEnd();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			PawnActionTriggerChargeState pawnActionTriggerChargeState;
			// Loops while a handler changed the state, so several transitions can happen in one
			// frame, e.g. WaitPreviousAttackEnd to WaitForStart to WaitForTargetAttack. States
			// without a case (WaitForChargeCompletion, WaitForNonChargeAttack, End) leave the
			// state alone and stop the loop; callbacks move them on.
			do
			{
				pawnActionTriggerChargeState = localPawnActionState;
				switch (localPawnActionState)
				{
				case PawnActionTriggerChargeState.WaitForStart:
					StartChargeSequence();
					break;
				case PawnActionTriggerChargeState.WaitForTargetAttack:
					WaitForTargetAttack();
					break;
				case PawnActionTriggerChargeState.WaitForTargetAttackCompletion:
					WaitForTargetAttackCompletion();
					break;
				case PawnActionTriggerChargeState.WaitPreviousAttackEnd:
					WaitPreviousAttack();
					break;
				}
			}
			while (pawnActionTriggerChargeState != localPawnActionState);
		}

		/// <summary>
		/// Notifies the battle of the timeout, and logs an error only when
		/// EndActionOnFailSafeLifeTime is false.
		/// </summary>
		protected override void OnTimedOut()
		{
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}

		private void StartChargeSequence()
		{
			// The same variation value goes to the runner's and the target's fighter sub-pawns, so
			// both animators receive one Choice.
			float choice = pawn.GetVariationValue(PawnAnimationVariationType.Charge);
			pawn.SetAnimationInt(AnimationVariableNames.Choice, (int)choice, pawn.FighterSubPawns, pawn.FighterSubPawnsCount);
			target.SetAnimationInt(AnimationVariableNames.Choice, (int)choice, target.FighterSubPawns, target.FighterSubPawnsCount);
			// A defending target has its DefenseChoice reset to 0.
			if (target.AnimationMetaState == AnimationMetaState.Defend)
			{
				target.SetAnimationInt(AnimationVariableNames.DefenseChoice, 0, target.FighterSubPawns, target.FighterSubPawnsCount);
			}
			// When the runner survives, the target's current attack is stopped so that it can play
			// the hit.
			if (!chargeRunnerDies)
			{
				target.AttackFSM.Stop();
			}
			// Dying runner: the target strikes back through RludsFSM when it can RLUDS and through
			// AttackFSM otherwise; the two callbacks drive WaitForTargetAttack.
			if (chargeRunnerDies)
			{
				localPawnActionState = PawnActionTriggerChargeState.WaitForTargetAttack;
				canTargetRLUDS = target.CanRLUDS();
				if (canTargetRLUDS)
				{
					int rLUDSAttackChoice = PresentationChoreographyController.GetRLUDSAttackChoice(target, pawn);
					target.RludsFSM.Start(pawn, true, false, rLUDSAttackChoice, -1, false, OnTargetAttackStarted, OnTargetAttackCompleted);
				}
				else
				{
					target.AttackFSM.Start(1, true, false, false, OnTargetAttackStarted, OnTargetAttackCompleted);
				}
			}
			// Runs when the runner survives, and also when both die; a runner that dies against a
			// surviving target never charges here.
			if (!chargeRunnerDies || chargeTargetDies)
			{
				bool isAnimatorOnStartState = pawn.ChargeFSM.IsAnyAnimatorOnStateToStart(pawn.SubPawns);
				bool isAnimatorMoving = pawn.MainSubPawn.PawnAnimator.GetBool(AnimationVariableNames.Moving);
				bool isMoving = pawn.MovementFSM.IsRunning;
				bool isCharging = pawn.IsCharging;
				// A charge starts only if the runner's animator is on a charge start state and its
				// Moving flag is set; isMoving and isCharging serve only the fallback.
				bool canStartCharge = isAnimatorOnStartState && isAnimatorMoving;
				if (canStartCharge)
				{
					localPawnActionState = PawnActionTriggerChargeState.WaitForChargeCompletion;
					// 0.9 is passed as the normalized stop time when the target survives, and 0
					// when it dies.
					float normalizeTimeToStop = (chargeTargetDies ? 0f : 0.9f);
					pawn.ChargeFSM.Start(pawn.SubPawns, OnChargeCompleted, false, false, normalizeTimeToStop, TagMatchType.CurrentOrNextState);
				}
				else
				{
					string currentStateTag = pawn.MainSubPawn.PawnAnimator.GetCurrentStateTag();
					string currentStateName = pawn.MainSubPawn.PawnAnimator.GetCurrentStateName();
					int currentStateTagHash = pawn.MainSubPawn.PawnAnimator.GetCurrentStateTagHash();
					int currentStateNameHash = pawn.MainSubPawn.PawnAnimator.GetCurrentStateNameHash();
					Diagnostics.LogWarning($"[PresentationChoreography] {pawn} TriggerCharge impossible as pawn is not in good anim state! tagHash={currentStateTagHash}/tagName={currentStateTag} shortNameHash={currentStateNameHash}/shortName={currentStateName}");
					// Fallback when the animator is not ready: the runner stops moving and attacks
					// in place, and OnAttackCompleted ends the action.
					localPawnActionState = PawnActionTriggerChargeState.WaitForNonChargeAttack;
					bool hasRLUDS = pawn.RLUDS != RLUDSFlag.None;
					// The prepared attack is used only if the pawn can use it and has no RLUDS
					// flag set; otherwise the meta state is forced to Attack and an RLUDS attack
					// on the target is played.
					bool usePreparedAttack = pawn.CanUsePreparedAttack() && !hasRLUDS;

					if (isMoving || isCharging)
					{
						pawn.MovementFSM.Stop();
					}
					if (usePreparedAttack)
					{
						pawn.AttackFSM.Start(1, false, false, false, null, OnAttackCompleted, false);
					}
					else
					{
						if (pawn.AnimationMetaState != AnimationMetaState.Attack)
						{
							pawn.SetAnimationMetaState(AnimationMetaState.Attack, false, null);
						}
						int rludsVariationValue = (int)pawn.GetRLUDSVariationValue(RLUDSFlag.None);
						pawn.RludsFSM.Start(target, true, false, rludsVariationValue, -1, false, null, OnAttackCompleted);
					}
				}
				// A surviving target plays a front hit from the charge; OnTargetHitCompleted then
				// raises the UI synchronization point.
				if (!chargeTargetDies)
				{
					target.DoTriggerHit(isFrontHit: true, isFromCharge: true, needsProtection: true, pawn, OnTargetHitCompleted);
				}
			}
			// The target turns to face the runner without waiting for the rotation, unless it
			// avoids static facing or is immobile; OnPawnActionEnd and OnChargeCompleted stop this
			// rotation.
			if (!target.AvoidPawnFacingStaticRotation && !target.IsImmobile)
			{
				target.SetPawnToLook(pawn, PresentationChoreographyController.LookAtPawnDeltaAngle, RotationAnimationPolicy.DontWait);
			}
		}

		/// <summary>
		/// The parameter shadows the field: kills use this.pawn, while StopMovement and
		/// SetAnimationMetaState act on the pawn passed back by the FSM. The final state check ends
		/// the action only if nothing else has ended it.
		/// </summary>
		private void OnChargeCompleted(PresentationPawn pawn)
		{
			if (chargeTargetDies)
			{
				PresentationChoreographyController.KillPawn(target, this.pawn, true, -1);
				PresentationChoreographyController.KillExtraPawnsNearby(target.Transform.position, this.pawn, fightData);
			}
			else
			{
				target.StopRotation(PawnRotationType.LookAtPawn);
			}
			if (chargeRunnerDies)
			{
				PresentationChoreographyController.KillPawn(this.pawn, target, true, -1);
			}
			else
			{
				pawn.StopMovement();
				pawn.SetAnimationMetaState(AnimationMetaState.Attack, false, null);
			}
			UISynchronizationPointReached?.Invoke(this);
			if (localPawnActionState == PawnActionTriggerChargeState.WaitForChargeCompletion)
			{
				OnPawnActionEnd();
			}
		}

		/// <summary>
		/// When the target dies, OnPawnActionEnd sets the state to End, so the second test cannot
		/// end the action twice.
		/// </summary>
		private void OnAttackCompleted(PresentationPawn pawn)
		{
			if (chargeTargetDies)
			{
				PresentationChoreographyController.KillPawn(target, this.pawn, true, -1);
				OnPawnActionEnd();
			}
			if (localPawnActionState == PawnActionTriggerChargeState.WaitForNonChargeAttack)
			{
				OnPawnActionEnd();
			}
		}

		private void OnTargetAttackStarted(PresentationPawn pawn)
		{
			// Resetting the hash lets WaitForTargetAttack record the first animation state of this
			// attack.
			hasTargetAttackStarted = true;
			previousAnimationHash = 0;
			UISynchronizationPointReached?.Invoke(this);
		}

		private void OnTargetAttackCompleted(PresentationPawn pawn)
		{
			hasTargetAttackCompleted = true;
		}

		/// <summary>
		/// Ends the action only if the sequence never moved past WaitForStart; in every later state
		/// another callback ends it.
		/// </summary>
		private void OnTargetHitCompleted(PresentationPawn pawn)
		{
			UISynchronizationPointReached?.Invoke(this);
			if (localPawnActionState <= PawnActionTriggerChargeState.WaitForStart)
			{
				OnPawnActionEnd();
			}
		}

		private void WaitPreviousAttack()
		{
			if (!targetFightFSM.IsRunning)
			{
				localPawnActionState = PawnActionTriggerChargeState.WaitForStart;
			}
		}

		/// <summary>
		/// A runner that is no longer moving dies at once. A moving runner is held while the
		/// target's animation is below the death normalized time and still in the recorded state.
		/// For example, with a threshold of 0.4 the runner dies on the first frame at 0.4 or later,
		/// or as soon as the state hash changes. With a threshold of 0, the time test fails for any
		/// non-negative time.
		/// </summary>
		private void WaitForTargetAttack()
		{
			if (!hasTargetAttackStarted)
			{
				return;
			}

			if (pawn.IsMoving())
			{
				float deathNormalizedTime;
				if (canTargetRLUDS)
				{
					deathNormalizedTime = PresentationChoreographyController.RLUDSAttackDeathNormalizedTime;
				}
				else if ((target.AnimationCapabilitiesAllFighters & PawnAnimationCapability.PreparedAttack) != 0)
				{
					deathNormalizedTime = PresentationChoreographyController.PreparedAttackDeathNormalizedTime;
				}
				else
				{
					deathNormalizedTime = 0f;
				}
				PawnAnimator pawnAnimator = target.FighterSubPawns[0].PawnAnimator;
				int currentStateNameHash = pawnAnimator.GetCurrentStateNameHash();
				if (pawnAnimator.GetCurrentStateNormalizeTime() < deathNormalizedTime && (currentStateNameHash == previousAnimationHash || previousAnimationHash == 0))
				{
					previousAnimationHash = currentStateNameHash;
					return;
				}
			}
			PresentationUnitsFightData presentationUnitsFightData = AttackerBattleUnit.FightData;
			PresentationChoreographyController.KillPawn(pawn, target, true, -1);
			PresentationChoreographyController.KillExtraPawnsNearby(pawn.Transform.position, target, presentationUnitsFightData);
			// When no attackers remain to kill and more defenders remain to kill than defender
			// pawns are available, this pawn's melee post-fight stops waiting for a defender and
			// the charge ends now. Otherwise it ends when the target's attack completes or the
			// target is gone.
			if (presentationUnitsFightData.AttackersToKillRemaining == 0 && presentationUnitsFightData.DefendersToKillRemaining > presentationUnitsFightData.DefenderAvailablePawns.Count)
			{
				PawnActionMeleePostFight pawnAction = Parent.GetPawnAction<PawnActionMeleePostFight>(GroupAction, pawn);
				if (pawnAction != null)
				{
					pawnAction.WaitDefender = false;
				}
				OnPawnActionEnd();
			}
			else
			{
				localPawnActionState = PawnActionTriggerChargeState.WaitForTargetAttackCompletion;
			}
		}

		private void WaitForTargetAttackCompletion()
		{
			if (hasTargetAttackCompleted)
			{
				OnPawnActionEnd();
			}
			else if (target == null || target.IsDead)
			{
				OnPawnActionEnd();
			}
		}
	}
}
