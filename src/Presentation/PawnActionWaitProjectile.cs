/*
 * Waits until a ranged attack's projectile has been sent and its travel time has passed, then ends
 * and raises the UI synchronization point. IncrementStep moves through Unstarted,
 * WaitForProjectileCreation, WaitForProjectileTravel and Finished. It subscribes to the ranged
 * action's FirstProjectileLoopSent event on entering creation and unsubscribes on leaving it. The
 * event handler sets the travel timer that UpdatePawnAction counts down. While waiting for
 * creation, an optional safeguard watches for the attack animation completing without the event,
 * and advances anyway a frame later.
 */
using AnimationVariableNames = Cyrotor.Mercury.AnimationVariableNames;
using Debug = UnityEngine.Debug;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitProjectile : PawnActionWithUISynchronizationPoint
	{
		private enum PawnActionWaitDelayStep
		{
			Unstarted,
			WaitForProjectileCreation,
			WaitForProjectileTravel,
			Finished
		}

		/// <summary>
		/// Subtracted from the loop duration. A duration of 0.5 gives a timer of 0.375.
		/// </summary>
		const float AnimationTransitionDuration = 0.125f;
		/// <summary>
		/// Cleared once the safeguard's completion wait is registered, so it is registered only
		/// once.
		/// </summary>
		private bool safeguardFromMissingMecanimEvent;
		private PawnActionRangedStartAttack rangedAttackAction;
		private int projectileLoopIndex;
		private PawnActionWaitDelayStep currentStep;
		private float timer;
		/// <summary>
		/// The frame on which the attack loop completed during the creation wait. 0 means it hasn't
		/// completed yet.
		/// </summary>
		private int attackCompletedFrame;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			PawnActionWaitProjectileParameters parameter = Parameters as PawnActionWaitProjectileParameters;
			if (parameter == null)
			{
				OnPawnActionEnd();
				return;
			}

			this.safeguardFromMissingMecanimEvent = parameter.SafeguardFromMissingMecanimEvent;
			this.rangedAttackAction = parameter.RangedAttackAction;
			this.projectileLoopIndex = parameter.ProjectileLoopIndex;

			// If the ranged action's loop index is already at or past the target, the action ends
			// without waiting. With the default target of 0, this always happens.
			if (rangedAttackAction.ProjectileLoopIndex >= projectileLoopIndex)
			{
				OnPawnActionEnd();
				return;
			}

			// Moves from Unstarted to WaitForProjectileCreation and subscribes to the event.
			IncrementStep();
		}

		public override void OnPawnActionEnd()
		{
			// Raised on every end path, including the early ends in StartPawnAction, before the
			// base end runs.
			UISynchronizationPointReached?.Invoke(this);
			base.OnPawnActionEnd();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();

			if (currentStep == PawnActionWaitDelayStep.WaitForProjectileCreation)
			{
				//Safeguard: when ranged attack has started but still not reached the projectile, it's possible
				//that the projectile event has been completely missed. UpdatePawnAction here still detects the
				//current animation state change. We then start waiting for the completion of the animation.
				if (safeguardFromMissingMecanimEvent && rangedAttackAction != null && rangedAttackAction.HasAttackStarted)
				{
					//We no longer need to check for the safeguard.
					safeguardFromMissingMecanimEvent = false;

					//Wait for the end of the attack animation loop
					//Let's wait for the completion of the whole loop
					//An alternative would be waiting for the completion of the next loop only
					pawn.DoWaitForAnimationCompletion(pawn.MainSubPawn, OnPawnPreparedAttackLoopCompleted, 1f, true);

					if (PresentationChoreographyAction.VerboseLog)
					{
						string name = pawn.MainSubPawn.PawnAnimator.GetCurrentStateName();
						float time = pawn.MainSubPawn.PawnAnimator.GetCurrentStateNormalizeTime();
						Diagnostics.Log($"[PresentationChoreography] PawnActionWaitProjectile {pawn} starting safeguardFromMissingMecanimEvent during animation state {name} {time} frame {UnityEngine.Time.frameCount}.");
					}
				}
				else if (attackCompletedFrame > 0 && attackCompletedFrame < UnityEngine.Time.frameCount)
				{
					//The attack has been completed for 1 or more frames and no animation trigger was sent
					Diagnostics.LogWarning($"[PresentationChoreography] PawnActionWaitProjectile {pawn} ({((Cyrotor.Framework.DatatableElement)pawn.Definition).Name}) failsafe: MED never triggered FireProjectile event.");
					// The frame check is strict, so the event has the rest of the completion frame
					// to arrive. A completion at frame 100 advances on an update at frame 101 or
					// later.
					IncrementStep();
				}
			}
			else if (currentStep == PawnActionWaitDelayStep.WaitForProjectileTravel)
			{
				// A duration under 0.125 leaves a negative timer, which ends the action on the
				// first update.
				timer -= UnityEngine.Time.deltaTime;
				if (timer <= 0f)
				{
					IncrementStep();
				}
			}
			else if (currentStep == PawnActionWaitDelayStep.Finished)
			{
				// Finished is reached only through OnPawnActionEnd, so another update here is
				// reported.
				Diagnostics.LogError("PawnActionWaitProjectile updated while already finished");
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
		}

		private void IncrementStep()
		{
			// Adds one to the step, relying on the enum's declaration order.
			currentStep = (PawnActionWaitDelayStep)((int)currentStep + 1);

			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionWaitProjectile {pawn} New Step {currentStep} of group {GroupAction} at {UnityEngine.Time.frameCount}.");
			}

			if (currentStep == PawnActionWaitDelayStep.WaitForProjectileCreation)
			{
				rangedAttackAction.FirstProjectileLoopSent += RangedAttackAction_FirstProjectileLoopSent;
				return;
			}
			else if (currentStep == PawnActionWaitDelayStep.WaitForProjectileTravel)
			{
				// Unsubscribes so that later projectile loops don't re-enter the handler.
				rangedAttackAction.FirstProjectileLoopSent -= RangedAttackAction_FirstProjectileLoopSent;
			}
			else if (currentStep == PawnActionWaitDelayStep.Finished)
			{
				OnPawnActionEnd();
			}
		}

		private void RangedAttackAction_FirstProjectileLoopSent(float duration)
		{
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionWaitProjectile {pawn} FirstProjectileLoop {duration} of group {GroupAction} at {UnityEngine.Time.frameCount}.");
			}

			// The timer is set before IncrementStep moves to the travel step. The safeguard
			// callback is then removed, so a later completion isn't recorded.
			timer = duration - AnimationTransitionDuration;
			IncrementStep();

			pawn.RemoveWaitForAnimationCompletion(OnPawnPreparedAttackLoopCompleted);
		}

		private void OnPawnPreparedAttackLoopCompleted(PresentationPawn pawn)
		{
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionWaitProjectile {this.pawn} PreparedAttackLoopCompleted {currentStep} of group {GroupAction} at {UnityEngine.Time.frameCount}.");
			}

			// Completions after the creation wait are ignored.
			if (currentStep == PawnActionWaitDelayStep.WaitForProjectileCreation)
			{
				attackCompletedFrame = UnityEngine.Time.frameCount;
			}
		}
	}
}
