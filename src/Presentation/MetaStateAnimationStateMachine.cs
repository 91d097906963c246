/*
 * Plays an exclusive meta state animation through five steps. The usual delay, start, end and
 * end-completion waits are followed by a wait until the owner pawn reports, through a callback,
 * that its animation sub state update is finished. The completion flag is cleared by Clear, set by
 * that callback, and polled by the last step. IsStartAllowed blocks a restart while the earlier
 * steps are still running unless reset is allowed.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class MetaStateAnimationStateMachine : ExclusiveAnimationStateMachine
	{
		protected delegate bool Step(MetaStateAnimationStateMachine fsm, bool isFirstRun);

		/// <summary>
		/// Index of StepWaitingEndCompletion in StaticSteps.
		/// </summary>
		private const int StepWaitingEndCompletionIndex = 3;

		protected static readonly Step[] StaticSteps = new Step[5]
		{
			AbstractAnimationStateMachine.StepWaitingDelay,
			SimpleAnimationStateMachine.StepWaitingStart,
			SimpleAnimationStateMachine.StepWaitingEnd,
			SimpleAnimationStateMachine.StepWaitingEndCompletion,
			StepWaitForSubState
		};

		/// <summary>
		/// Stays false until the pawn calls OnUpdateAnimationSubStateCompleted.
		/// </summary>
		private bool isUpdateAnimationSubStateCompleted;

		public MetaStateAnimationStateMachine(int[] variableIDs, VariableType variableType, AnimationIDsPair[] idPairs, PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability)
			: base(variableIDs, variableType, idPairs, ownerPawn, requiredCapability)
		{
		}

		public override void Clear(bool clearDelegates = true)
		{
			isUpdateAnimationSubStateCompleted = false;
			base.Clear(clearDelegates);
		}

		/// <summary>
		/// On first run it sets the idle variation when no animator is on or entering the idle tag,
		/// then asks the pawn to update its sub state. Every run returns whether that update has
		/// completed.
		/// </summary>
		protected static bool StepWaitForSubState(MetaStateAnimationStateMachine fsm, bool isFirstRun)
		{
			if (isFirstRun)
			{
				if (!fsm.IsAnyAnimatorOnState(fsm.ownerPawn.IdleTag, isFirstRun, TagMatchType.CurrentOrNextState))
				{
					float variationValue = fsm.ownerPawn.GetVariationValue(PawnAnimationVariationType.Idle);
					PawnAnimationCapability requiredCapability = ((variationValue > 1f) ? PawnAnimationCapability.IdleVariation : PawnAnimationCapability.None);
					fsm.SetAnimationValue(AnimationVariableNames.VariationIdle, variationValue, requiredCapability);
				}
				// The first argument is true only when a nonzero delay was used.
				fsm.ownerPawn.UpdateAnimationSubState(fsm.delayDuration != 0f, fsm.OnUpdateAnimationSubStateCompleted);
			}
			return fsm.isUpdateAnimationSubStateCompleted;
		}

		protected override int GetStepCount()
		{
			return StaticSteps.Length;
		}

		protected override bool CallStep(int index, bool isFirstRun)
		{
			return StaticSteps[index](this, isFirstRun);
		}

		protected override bool IsStartAllowed()
		{
			if (!isResetAllowed)
			{
				if (!IsRunning)
				{
					return true;
				}
				// A running machine without reset may start again only once it is past index 3, in
				// StepWaitForSubState.
				return stepIndex > 3;
			}
			return true;
		}

		private void OnUpdateAnimationSubStateCompleted(PresentationPawn pawn)
		{
			isUpdateAnimationSubStateCompleted = true;
		}
	}
}
