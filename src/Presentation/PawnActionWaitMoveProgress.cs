/*
 * Ends the action once the moving pawn's total path progress passes a set fraction. The parameters
 * supply the threshold, and every update runs CheckProgress. CheckProgress also ends the action
 * when the pawn isn't moving, or has zero progress with no move-along state. StartPawnAction makes
 * no check, so the first decision comes on the first update.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitMoveProgress : PawnAction
	{
		private float triggerPercentage;

		public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			var parameter = pawnActionParameters as PawnActionWaitMoveProgressParameters;
			// With the wrong parameter type the action ends, and triggerPercentage stays 0.
			if (parameter == null)
			{
				OnPawnActionEnd();
				return;
			}

			this.triggerPercentage = parameter.TriggerProgress;
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			CheckProgress();
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
		}

		private void CheckProgress()
		{
			if (pawn.IsMoving())
			{
				// The comparison is strict. With a threshold of 0.5, progress of exactly 0.5 keeps
				// waiting.
				if (pawn.TotalPathProgressionPercent > this.triggerPercentage)
				{
					OnPawnActionEnd();
				}
				else if (pawn.TotalPathProgressionPercent == 0f && pawn.MoveAlongState == PresentationUnit.MoveAlongPathState.None)
				{
					OnPawnActionEnd();
				}
			}
			else
			{
				OnPawnActionEnd();
			}
		}
	}

	public class PawnActionWaitMoveProgressParameters : PresentationChoreographyActionParameters
	{
		public float TriggerProgress;

		public PawnActionWaitMoveProgressParameters(float triggerProgress)
		{
			this.TriggerProgress = triggerProgress;
		}
	}
}
