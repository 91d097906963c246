/*
 * Prepares an attacker and defender pair for a melee exchange, then ends once both are ready,
 * stepping through a private state machine. StartPawnAction reads the parameters that
 * SetPawnActionParameters stored and decides which side to ignore. It then stops idle alternates,
 * the defender's movement and attacks, and interrupts attack-exit animations. After that it
 * advances into the wait states. SetLocalPawnActionState runs each state's entry step and either
 * skips the state at once or calls UpdateWaitFor. UpdateWaitFor advances when the state's
 * condition holds and is re-run every UpdatePawnAction, with idle and protect callbacks setting
 * flags it reads.
 */
using System;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitPairReady : PawnAction
	{
		/// <summary>
		/// True only when the attacker wasn't already charging and the parameters ask for a charge.
		/// It decides whether the defender's protect is raised or reset.
		/// </summary>
		public bool StartNewAttackerCharge;
		public bool FastReadiness;

		private PresentationPawn attacker;
		private PresentationPawn defender;

		private bool ignoreAttacker;
		private bool ignoreDefender;
		private bool onlyAttackerDies;
		private bool onlyDefenderDies;
		private bool attackerWasChargingBefore;

		/// <summary>
		/// Set when the defender's attack was stopped while its sub-pawns weren't all in a protect
		/// state, so the defender must first reach idle.
		/// </summary>
		private bool waitForDefenderAttackStop;
		/// <summary>
		/// Set when any defender sub-pawn was interrupted during attack exit.
		/// </summary>
		private bool waitForDefenderAttackExitEnd;
		/// <summary>
		/// Set by OnDefenderInIdle once the defender's idle wait completes.
		/// </summary>
		private bool isDefenderInIdle;
		/// <summary>
		/// Set directly or by OnDefenderInProtect. WaitForDefenderToProtect advances only once it
		/// is true.
		/// </summary>
		private bool isDefenderInProtect;
		private PawnActionWaitPairReadyParameters parameters;
		private PawnActionWaitPairReadyState pairReadyState;

		public override void CreatePawnAction(PresentationPawn pawn, ActionScope actionScope,
			PresentationBattle battle, bool blockingAction, bool blocksParent, int groupAction = -1)
		{
			base.CreatePawnAction(pawn, actionScope, battle, blockingAction, blocksParent, groupAction);
			// The Creation entry step does nothing, so the state machine stays there until
			// StartPawnAction increments it.
			SetLocalPawnActionState(PawnActionWaitPairReadyState.Creation);
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			// If SetPawnActionParameters wasn't given a PawnActionWaitPairReadyParameters, the
			// action ends before touching either pawn.
			if (parameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			attacker = parameters.Attacker;
			defender = parameters.Defender;
			FastReadiness = parameters.FastReadiness;
			// If both die, neither flag is set. If only the attacker dies, onlyAttackerDies is
			// true.
			onlyAttackerDies = parameters.AttackerDies && !parameters.DefenderDies;
			onlyDefenderDies = !parameters.AttackerDies && parameters.DefenderDies;

			// The attacker is ignored when the action is scoped to the defender, or when a ranged
			// defender faces an attacker that alone dies.
			ignoreAttacker = ActionScope == ActionScope.Defender || (defender.IsRangedPawn && onlyAttackerDies);
			ignoreDefender = ActionScope == ActionScope.Attacker || //We've picked the single attacker
			                 !parameters.IsDefenderAvailable || //we've picked someone who can't protect in the pair
			                 defender.IsDead;

			if (!ignoreAttacker)
			{
				attacker.StopIdleAlt();
				attacker.SetAnimationSubState(true);

				attackerWasChargingBefore = attacker.IsCharging;
				// StartNewAttackerCharge is left unchanged when the attacker is ignored.
				StartNewAttackerCharge = !attackerWasChargingBefore && parameters.TriggerCharge;
			}

			if (!ignoreDefender)
			{
				defender.StopIdleAlt();
				defender.SetAnimationSubState(true);

				if (defender.IsMoving())
				{
					defender.StopMovement();
				}

				// The defender's attack is stopped only when nobody dies. An idle wait is set up
				// only when not all of its sub-pawns are already in protect.
				if (!parameters.AttackerDies && !parameters.DefenderDies)
				{
					if (defender.AttackFSM.IsRunning || defender.AttackFSM.IsInAttackIdle)
					{
						defender.AttackFSM.Stop();
						//Wait for Idle
						if (!PresentationPawn.DoesAllSubPawnHaveStateID(defender.SubPawns,
							AnimationVariableNames.TagProtect))
						{
							defender.DoWaitForAnimationState(defender.IdleTag, defender.SubPawns,
								defender.SubPawnCount, OnDefenderInIdle);
							waitForDefenderAttackStop = true;
						}
					}
				}

				// Unless only the defender dies, every sub-pawn in an attack-exit state gets the
				// Interrupt trigger. WaitForDefenderAttackExitEnd later waits for them to leave
				// that state.
				if (!onlyDefenderDies)
				{
					for (int i = 0; i < defender.SubPawnCount; i++)
					{
						var subPawn = defender.SubPawns[i];
						if (PresentationPawn.DoesAnimatorHaveStateID(subPawn.PawnAnimator,
							AnimationVariableNames.TagAttackExit))
						{
							defender.SetAnimationTrigger(subPawn.PawnAnimator, AnimationVariableNames.Interrupt, true);
							waitForDefenderAttackExitEnd = true;
						}
					}
				}

				//Exit KO if any
				defender.UpdateAnimationMetaState();
			}

			// This moves from Creation to WaitForAttackerMoveEnd. Entry steps can chain
			// increments, so several states may finish within this one call.
			IncrementLocalPawnActionState();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			UpdateWaitFor();
		}

		public override void SetPawnActionParameters(
			PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			parameters = pawnActionParameters as PawnActionWaitPairReadyParameters;
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
		}

		private void IncrementLocalPawnActionState()
		{
			// Relies on the enum's declaration order to reach the next state.
			var newState = pairReadyState + 1;
			SetLocalPawnActionState(newState);
		}

		private void SetLocalPawnActionState(PawnActionWaitPairReadyState localPawnActionState)
		{
			this.pairReadyState = localPawnActionState;
			switch (this.pairReadyState)
			{
				case PawnActionWaitPairReadyState.WaitForAttackerMoveEnd:
				{
					// Ignored or cavalry attackers skip the move wait.
					if (ignoreAttacker || attacker.IsCavalry)
					{
						IncrementLocalPawnActionState();
						return;
					}
					UpdateWaitFor();
					return;
				}
				// These states only check their condition once on entry.
				case PawnActionWaitPairReadyState.WaitForDefenderAttackStop:
				case PawnActionWaitPairReadyState.WaitForDefenderAttackExitEnd:
				{
					UpdateWaitFor();
					return;
				}
				case PawnActionWaitPairReadyState.WaitForDefenderToProtect:
				{
					if (!ignoreDefender)
					{
						// With a new charge, and a defender already in Protect that faces a
						// non-cavalry attacker or a first action where the attacker doesn't alone
						// die, there are three outcomes. If only the attacker dies, protect is
						// dropped. If FastReadiness is off, a front protect is raised. Every other
						// case falls through to the next state.
						if (StartNewAttackerCharge)
						{
							//Instant Protect Cavalry and second choregraphic action
							if (defender.AnimationMetaState ==
							    AnimationMetaState.Protect &&
							    (!attacker.IsCavalry || (parameters.IsFirstAction && !onlyAttackerDies)))
							{
								if (onlyAttackerDies)
								{
									//No protect if ally dies
									defender.SetProtectAnimation(ProtectAnimationType.None);
								}
								else if (!FastReadiness)
								{
									// The flag is set at once when only the defender dies and a
									// charge is active. Otherwise the state waits for the
									// OnDefenderInProtect callback.
									if (onlyDefenderDies && (attackerWasChargingBefore || parameters.TriggerCharge))
									{
										isDefenderInProtect = true;
										defender.SetProtectAnimation(ProtectAnimationType.Front);
									}
									else
									{
										isDefenderInProtect =
											false;
										defender.SetProtectAnimation(ProtectAnimationType.Front,
											false, this.OnDefenderInProtect);
									}
									UpdateWaitFor();
									return;
								}
							}
						}
						else //no charge
						{
							//This will prevent to protect a defender when one of the two is dead.
							if (onlyAttackerDies && defender.AnimationMetaState == AnimationMetaState.Protect)
							{
								defender.SetProtectAnimation(ProtectAnimationType.None);
							}
						}
					}

					// Reached when the defender is ignored, no protect was raised, or
					// FastReadiness skips the wait.
					IncrementLocalPawnActionState();
					return;
				}
				case PawnActionWaitPairReadyState.WaitForDefenderRotationEnd:
				{
					// Ignored or cavalry defenders skip the rotation wait. Otherwise the current
					// rotation is stopped before checking.
					if (ignoreDefender || defender.IsCavalry)
					{
						IncrementLocalPawnActionState();
						return;
					}
					defender.StopRotation();
					UpdateWaitFor();
					return;
				}
				case PawnActionWaitPairReadyState.End:
				{
					// The defender turns toward the attacker unless it is ignored, the pair is
					// pre-fight, or only the attacker dies and FightSequenceCountRange is exactly
					// (1, 1).
					if (!ignoreDefender && !parameters.IsPreFightPair &&
					    (!onlyAttackerDies || PresentationChoreographyController.FightSequenceCountRange !=
					        Vector2Int.one))
					{
						// A straight trajectory looks at the attacker's current position. Any
						// other trajectory tracks the attacker pawn within LookAtPawnDeltaAngle.
						if (parameters.TrajectoryType == ChoreographyAttackTrajectory.Straight)
						{
							defender.SetPositionToLook(attacker.Transform.position, 1,
								false, RotationAnimationPolicy.Unset);
						}
						else
						{
							defender.SetPawnToLook(attacker, PresentationChoreographyController.LookAtPawnDeltaAngle,
								RotationAnimationPolicy.Unset);
						}
					}

					OnPawnActionEnd();
					return;
				}
				case PawnActionWaitPairReadyState.Creation:
				{
					return;
				}
				default:
					// None, and any value outside the enum, throw.
					throw new ArgumentOutOfRangeException();
			}
		}

		private void UpdateWaitFor()
		{
			switch (pairReadyState)
			{
				case PawnActionWaitPairReadyState.WaitForAttackerMoveEnd:
				{
					// A charging attacker that is still moving skips straight to the next state.
					// Otherwise a still-moving attacker breaks out, leaving the state for the next
					// update.
					if (!attacker.IsCharging || attacker.MovementFSM.FinishedMovementNotCharging)
					{
						//If attacker is charging, we don't need to wait for it to finish moving
						if (attacker.IsMoving(parameters.IgnoreMovementToIdleWait))
							break;

						//Reset Protect back to idle
						if (!StartNewAttackerCharge)
						{
							// Without a new charge, the defender's protect is reset to none, and a
							// non-cavalry attacker takes the Protect meta state.
							isDefenderInProtect = false;
							defender.SetProtectAnimation(ProtectAnimationType.None, false, this.OnDefenderInProtect);
							if (!attacker.IsCavalry)
								attacker.SetAnimationMetaState(AnimationMetaState.Protect);
						}
					}

					IncrementLocalPawnActionState();
					return;
				}
				case PawnActionWaitPairReadyState.WaitForDefenderAttackStop:
				{
					//Early return if no wait for stop
					if (!waitForDefenderAttackStop || isDefenderInIdle ||
					    defender.AttackFSM.IsRunning || defender.AttackFSM.IsInAttackIdle)
					{
						// Advances when no stop wait was set, the idle callback has fired, or the
						// defender's AttackFSM reports running or attack idle.
						IncrementLocalPawnActionState();
						return;
					}
					break;
				}
				case PawnActionWaitPairReadyState.WaitForDefenderAttackExitEnd:
				{
					// Returns without advancing while any sub-pawn still has an attack-exit state.
					// Once none has, the Interrupt bool is cleared on all sub-pawns.
					if (waitForDefenderAttackExitEnd)
					{
						//Check is any animator is still in AttackExit
						for (int i = 0; i < defender.SubPawnCount; i++)
						{
							if (PresentationPawn.DoesAnimatorHaveStateID(defender.SubPawns[i].PawnAnimator,
								AnimationVariableNames.TagAttackExit))
							{
								return;
							}
						}

						defender.SetAnimationBool(AnimationVariableNames.Interrupt, false, defender.SubPawns, defender.SubPawnCount);
					}

					IncrementLocalPawnActionState();
					return;
				}
				case PawnActionWaitPairReadyState.WaitForDefenderToProtect:
				{
					// OnDefenderInProtect only sets the flag, so the advance happens on the next
					// update.
					if (isDefenderInProtect)
					{
						IncrementLocalPawnActionState();
						return;
					}
					break;
				}
				case PawnActionWaitPairReadyState.WaitForDefenderRotationEnd:
				{
					//Early return if no wait for animation
					//No animation -> Instant Rotation
					if (defender.RotationFSM.IsRunning && defender.RotationFSM.UseRotationAnimation)
						break;

					//Early return if no defender turn animation
					if (!defender.DoesAnyAnimatorHaveTag(defender.TurnTag))
					{
						// Waits while an animated rotation runs. Otherwise it advances unless some
						// animator still has the defender's turn tag.
						IncrementLocalPawnActionState();
						return;
					}
					break;
				}
				default:
					// Creation, End and None have no wait here and throw.
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnDefenderInIdle(PresentationPawn pawn)
		{
			isDefenderInIdle = true;
			// The callback can arrive after the state has moved on or the action has ended, so it
			// re-checks only while still waiting for the stop.
			if (pairReadyState == PawnActionWaitPairReadyState.WaitForDefenderAttackStop &&
			    actionStatus != ActionStatus.Ended)
				UpdateWaitFor();
		}

		private void OnDefenderInProtect(PresentationPawn pawn)
		{
			isDefenderInProtect = true;
		}

		/// <summary>
		/// The order matters, because IncrementLocalPawnActionState adds one to reach the next
		/// state.
		/// </summary>
		private enum PawnActionWaitPairReadyState
		{
			None,
			Creation,
			WaitForAttackerMoveEnd,
			WaitForDefenderAttackStop,
			WaitForDefenderAttackExitEnd,
			WaitForDefenderToProtect,
			WaitForDefenderRotationEnd,
			End
		}
	}
}
