/*
 * Waits for a charging pawn to come within ChargeTriggerRemainingDistance of its path end. It also
 * ends when the pawn stops moving, or has made no progress with no move-along state. While
 * waiting, it watches the defender and switches it to a front protect animation when it enters the
 * Attack meta state.
 */
using UnityEngine;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitChargeInRange : PawnAction
	{
		private PresentationPawn defender;
		/// <summary>
		/// Defender meta state seen last frame, so the protect animation is set only on the change
		/// into Attack, not on every frame.
		/// </summary>
		private AnimationMetaState previousDefenderMetaState;
		
		public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			PawnActionWaitChargeInRangeParameters pawnActionWaitChargeInRangeParameters = pawnActionParameters as PawnActionWaitChargeInRangeParameters;
			if (pawnActionWaitChargeInRangeParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			defender = pawnActionWaitChargeInRangeParameters.Defender;
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (!pawn.IsMoving())
			{
				OnPawnActionEnd();
				return;
			}
			// Recorded at start so that an Attack state already active now does not count as a
			// change.
			previousDefenderMetaState = defender.AnimationMetaState;
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (pawn.IsMoving())
			{
				float movementDistanceRemaining = pawn.GetMovementDistanceRemaining();
				if (pawn.IsCharging && pawn.TotalPathLength > 0f && movementDistanceRemaining <= PresentationChoreographyController.ChargeTriggerRemainingDistance)
				{
					OnPawnActionEnd();
				}
				else if (pawn.TotalPathProgressionPercent == 0f && pawn.MoveAlongState == PresentationUnit.MoveAlongPathState.None)
				{
					OnPawnActionEnd();
				}
				else if (previousDefenderMetaState != defender.AnimationMetaState && defender.AnimationMetaState == AnimationMetaState.Attack)
				{
					defender.SetProtectAnimation(ProtectAnimationType.Front);
				}
				previousDefenderMetaState = defender.AnimationMetaState;
			}
			else
			{
				OnPawnActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}
	}
}
