/*
 * Ends the action once a moving pawn is within a given distance of the end of its path. It does
 * this by turning the distance into a path-progress threshold. The parameters store the distance,
 * and StartPawnAction and each UpdatePawnAction compare the pawn's progress percentage with the
 * threshold. The action also ends when the pawn isn't moving.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitMoveDistance : PawnAction
	{
		private float triggerMoveDistance;
		private float triggerChargePercentage;

		public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			var parameter = pawnActionParameters as PawnActionWaitMoveDistanceParameters;
			if (parameter == null)
			{
				OnPawnActionEnd();
				return;
			}

			this.triggerMoveDistance = parameter.TriggerChargeDistance;
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			// OnPawnActionEnd doesn't return here, so the threshold below is still computed.
			if (!pawn.IsMoving())
				OnPawnActionEnd();

			var pathLength = pawn.TotalPathLength;
			// For example, a distance of 2 on a path of 8 gives 1 - 2/8 = 0.75, so the action ends
			// at 75% progress. A distance at or above the path length clamps to 0, and a
			// zero-length path gives 1.
			triggerChargePercentage = pathLength > 0f ? Mathf.Clamp01(1f - this.triggerMoveDistance / pathLength) : 1f;
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();

			if (pawn.IsMoving())
			{
				// The threshold is recomputed because the path length can change during the move.
				// A zero length keeps the previous threshold rather than dividing by zero.
				if (pawn.TotalPathLength > 0f)
					triggerChargePercentage = Mathf.Clamp01(1f - this.triggerMoveDistance / pawn.TotalPathLength);
				if (pawn.TotalPathProgressionPercent >= this.triggerChargePercentage)
				{
					OnPawnActionEnd();
				}
				else if (pawn.TotalPathProgressionPercent == 0f && pawn.MoveAlongState == PresentationUnit.MoveAlongPathState.None)
				{
					// Zero progress with a MoveAlongState of None ends the wait, so the action
					// isn't held open by a path that hasn't started.
					OnPawnActionEnd();
				}
			}
			else
			{
				OnPawnActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
		}
	}

	public class PawnActionWaitMoveDistanceParameters : PresentationChoreographyActionParameters
	{
		public float TriggerChargeDistance;

		public PawnActionWaitMoveDistanceParameters(float triggerChargeDistance)
		{
			this.TriggerChargeDistance = triggerChargeDistance;
		}
	}
}
