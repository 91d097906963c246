/*
 * Drives a pawn's alternate idle animation as a looping four-step sequence: wait a random delay,
 * wait for the start, wait for the end, then wait for end completion. The delay is drawn from a
 * safe or not-safe range picked by the pawn's meta state and divided by a timer multiplier.
 * ForceTrigger lets callers play a given choice at once or after a delay, which Update counts down
 * with the pawn's animation delta time. When it fires, the private ForceTrigger sets the Choice,
 * IdleAlt and Interrupt animator values directly and completes the steps. Stop clears the forced
 * request and sends Interrupt when the animation may already be playing.
 */
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class IdleAltAnimationStateMachine : SimpleAnimationStateMachine
	{
		/// <summary>
		/// Order matters: Stop treats index 2 or later as past the start wait, and ForceTrigger
		/// jumps to index 1.
		/// </summary>
		protected static readonly SimpleAnimationStateMachine.Step[] StaticSteps = new SimpleAnimationStateMachine.Step[4]
		{
			AbstractAnimationStateMachine.StepWaitingDelay,
			SimpleAnimationStateMachine.StepWaitingStart,
			SimpleAnimationStateMachine.StepWaitingEnd,
			SimpleAnimationStateMachine.StepWaitingEndCompletion
		};

		/// <summary>
		/// Lets StepWaitingStart pass even when CanTriggerIdleAlt is false; set by ForceTrigger and
		/// cleared by Stop.
		/// </summary>
		private bool forcedByDemand;

		/// <summary>
		/// A value of -1 means the choice comes from the pawn's IdleAlt variation value; it is
		/// reset to -1 after each forced trigger.
		/// </summary>
		private int forcedChoice;

		/// <summary>
		/// Counted down in Update only while the machine is running; the forced trigger fires once
		/// it reaches zero or below.
		/// </summary>
		private float forcedTriggerTimer;

		/// <summary>
		/// Divides the delay range in GetDelayDuration, so 2 halves every drawn delay.
		/// </summary>
		private float timerMultiplier = 1f;

		/// <summary>
		/// Both deployment choices make the sub pawns be gathered again before or after the forced
		/// trigger.
		/// </summary>
		public const int DeploymentIdleAlt = 9;

		public const int DeploymentIdleAltDisciplined = 10;

		public IdleAltAnimationStateMachine(int variableID, VariableType variableType, AnimationIDsPair[] idPairs, PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability)
			: base(variableID, variableType, idPairs, ownerPawn, requiredCapability, false, false)
		{
			// Loops only if the pawn has every flag of requiredCapability; having just one of two
			// required flags gives false.
			DoesLoop = (ownerPawn.AnimationCapabilitiesAny & requiredCapability) == requiredCapability;
			useCustomTimescale = false;
		}

		public override bool Start(PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null, bool delay = false, bool allowReset = false, float waitForEndStatePercentage = 0f, TagMatchType endStateTagMatchType = TagMatchType.CurrentState)
		{
			if (ownerPawn.ForbidIdleAlt)
			{
				return false;
			}
			// The cast truncates the variation value, so 2.7 becomes choice 2.
			int intAnimationValue = (int)ownerPawn.GetVariationValue(PawnAnimationVariationType.IdleAlt);
			SetAnimationValue(AnimationVariableNames.Choice, intAnimationValue);
			return base.Start(subPawns, allStepsCompleted, delay, allowReset, waitForEndStatePercentage, endStateTagMatchType);
		}

		public override void Stop()
		{
			// Captured before base.Stop, which may change stepIndex.
			int previousStepIndex = stepIndex;
			base.Stop();
			forcedByDemand = false;
			// Index 2 or more means the start was already passed, so an animator may be playing
			// even if its state is not yet tagged.
			if (previousStepIndex >= 2 || IsAnyAnimatorOnState(AnimationVariableNames.TagIdleAlt, false, TagMatchType.CurrentState))
			{
				SetAnimationValue(AnimationVariableNames.Interrupt, true, VariableType.Trigger);
			}
		}

		/// <summary>
		/// Arms a forced play of the given choice, or of the pawn's variation value when choice is
		/// -1, after delay. It completes the steps at once when the pawn forbids it or when a
		/// looping machine is not running.
		/// </summary>
		public void ForceTrigger(float delay, int choice = -1)
		{
			if (ownerPawn.ForbidIdleAlt)
			{
				OnAllStepsCompleted();
				return;
			}
			if (!IsRunning && DoesLoop)
			{
				OnAllStepsCompleted();
				return;
			}
			forcedByDemand = true;
			forcedTriggerTimer = delay;
			forcedChoice = choice;
			int requestedChoice = choice;
			if (requestedChoice == DeploymentIdleAlt || requestedChoice == DeploymentIdleAltDisciplined)
			{
				// Deployment choices replace the sub pawns with those having the IdleAlt
				// capability.
				SetSubPawns(ownerPawn.SubPawns, PawnAnimationCapability.IdleAlt);
			}
			if (forcedTriggerTimer <= 0f)
			{
				// Index 1 is StepWaitingStart in StaticSteps.
				stepIndex = 1;
				ForceTrigger();
			}
		}

		public void ForceTriggerWithUnitDelay(int choice = -1)
		{
			float animationRandomDelay = ownerPawn.PresentationUnit.GetAnimationRandomDelay();
			ForceTrigger(animationRandomDelay, choice);
		}

		/// <summary>
		/// Rescales the pending delay to the new multiplier. Going from 1 to 2 turns a pending
		/// delay of 6 into 3.
		/// </summary>
		public void SetTimerMultiplier(float value)
		{
			float delayScale = timerMultiplier / value;
			delayDuration *= delayScale;
			timerMultiplier = value;
		}

		/// <summary>
		/// On leaving Safe, keeps the shorter of a fresh draw and the current delay; on entering
		/// Safe, keeps the longer. With a current delay of 8 and a fresh draw of 3, leaving Safe
		/// gives 3.
		/// </summary>
		public void OnMetaStateChanged(AnimationMetaState previousState, AnimationMetaState newState)
		{
			float delayDuration = GetDelayDuration();
			if (previousState == AnimationMetaState.Safe)
			{
				delayDuration = Mathf.Min(delayDuration, this.delayDuration);
			}
			else if (newState == AnimationMetaState.Safe)
			{
				delayDuration = Mathf.Max(delayDuration, this.delayDuration);
			}
			this.delayDuration = delayDuration;
		}

		public override void Update()
		{
			base.Update();
			if (IsRunning && forcedTriggerTimer > 0f)
			{
				forcedTriggerTimer -= ownerPawn.GetAnimationDeltaTime();
				if (forcedTriggerTimer <= 0f)
				{
					ForceTrigger();
				}
			}
		}

		protected static bool StepWaitingStart(IdleAltAnimationStateMachine fsm, bool isFirstRun)
		{
			return (fsm.ownerPawn.CanTriggerIdleAlt() || fsm.forcedByDemand) && SimpleAnimationStateMachine.StepWaitingStart(fsm, isFirstRun);
		}

		protected static bool StepWaitingEnd(IdleAltAnimationStateMachine fsm, bool isFirstRun)
		{
			bool isStepDone = SimpleAnimationStateMachine.StepWaitingEnd(fsm, isFirstRun);
			if (isStepDone)
			{
				float variationValue = fsm.ownerPawn.GetVariationValue(PawnAnimationVariationType.Idle);
				// The IdleVariation capability is required only for values above 1.
				PawnAnimationCapability requiredCapability = ((variationValue > 1f) ? PawnAnimationCapability.IdleVariation : PawnAnimationCapability.None);
				fsm.SetAnimationValue(AnimationVariableNames.VariationIdle, variationValue, requiredCapability, true);
			}
			return isStepDone;
		}

		protected override void SetSubPawns(PresentationSubPawn[] subPawns, PawnAnimationCapability requiredCapability)
		{
			base.SetSubPawns(subPawns, requiredCapability);
			// Keeps one randomly picked sub pawn. With 4 sub pawns and a pick of 2, slot 0 takes
			// the pawn from slot 2 and the count becomes 1.
			if (((PresentationPawnAbstractDefinition)ownerPawn.Definition).IndividualIdleAltAnimation && subPawnsCount > 1)
			{
				int randomIndex = ownerPawn.Random.Next(0, subPawnsCount);
				this.subPawns[0] = this.subPawns[randomIndex];
				subPawnsCount = 1;
			}
		}

		protected override float GetDelayDuration()
		{
			// Worked example: a not-safe range of (2, 4) with disciplined variation becomes (6,
			// 12), and with a multiplier of 2 it becomes (3, 6) before the random draw.
			Vector2 delayRange = ((ownerPawn.AnimationMetaState == AnimationMetaState.Safe) ? Presentation.PresentationChoreographyController.IdleAltTimerRangeSafe : Presentation.PresentationChoreographyController.IdleAltTimerRangeNotSafe);
			if (ownerPawn.AnimationMetaState != AnimationMetaState.Safe && ownerPawn.CoordinationUnitValues.UseDisciplinedVariation)
			{
				delayRange *= 3f;
			}
			delayRange /= timerMultiplier;
			return ownerPawn.Random.NextFloat(delayRange);
		}

		protected override void SetAnimationValue()
		{
			int intAnimationValue = (int)ownerPawn.GetVariationValue(PawnAnimationVariationType.IdleAlt);
			SetAnimationValue(AnimationVariableNames.Choice, intAnimationValue);
			base.SetAnimationValue();
		}

		protected override int GetStepCount()
		{
			return StaticSteps.Length;
		}

		protected override bool CallStep(int index, bool isFirstRun)
		{
			return StaticSteps[index](this, isFirstRun);
		}

		/// <summary>
		/// Plays the forced choice now, draws the next delay and marks every step complete.
		/// </summary>
		private void ForceTrigger()
		{
			int choiceToPlay = forcedChoice;
			if (choiceToPlay == -1)
			{
				choiceToPlay = (int)ownerPawn.GetVariationValue(PawnAnimationVariationType.IdleAlt);
			}
			SetAnimationValue(AnimationVariableNames.Choice, choiceToPlay);
			SetAnimationValue(AnimationVariableNames.IdleAlt, true, VariableType.Trigger);
			// Interrupt is set to whether any animator is already on an IdleAlt-tagged state.
			bool isPreviousStepTriggerRequired = IsAnyAnimatorOnState(AnimationVariableNames.TagIdleAlt, false, TagMatchType.CurrentState);
			SetAnimationValue(AnimationVariableNames.Interrupt, isPreviousStepTriggerRequired, VariableType.Trigger);
			delayDuration = GetDelayDuration();
			forcedChoice = -1;
			if (choiceToPlay == DeploymentIdleAlt || choiceToPlay == DeploymentIdleAltDisciplined)
			{
				// Uses the machine's own requiredCapability here, whereas the public ForceTrigger
				// uses IdleAlt.
				SetSubPawns(ownerPawn.SubPawns, requiredCapability);
			}
			OnAllStepsCompleted();
		}
	}
}
