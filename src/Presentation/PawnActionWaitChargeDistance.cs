/*
 * Waits while the charging pawn moves, and ends once it is within TriggerChargeDistance of its
 * path end, measured as a share of the total path. It also ends when the pawn stops moving, or has
 * made no progress with no move-along state.
 */
using UnityEngine;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitChargeDistance : PawnAction
	{
		private PresentationPawn defender;
		private float triggerChargeDistance;
		/// <summary>
		/// -1 means not computed yet; the value is fixed from the path length at the first update
		/// that has a positive length.
		/// </summary>
		private float triggerChargePercentage;
		
		public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			PawnActionWaitChargeDistanceParameters pawnActionWaitChargeDistanceParameters = pawnActionParameters as PawnActionWaitChargeDistanceParameters;
			if (pawnActionWaitChargeDistanceParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			defender = pawnActionWaitChargeDistanceParameters.Defender;
			triggerChargeDistance = pawnActionWaitChargeDistanceParameters.TriggerChargeDistance;
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (!pawn.IsMoving())
			{
				OnPawnActionEnd();
			}
			triggerChargePercentage = -1f;
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (pawn.IsMoving())
			{
				if (triggerChargePercentage == -1f && pawn.TotalPathLength > 0f)
				{
					// E.g. a distance of 3 on a 12-unit path gives 1 - 0.25 = 0.75; a distance at
					// or beyond the path length clamps to 0, so the action ends as soon as the
					// pawn charges.
					triggerChargePercentage = Mathf.Clamp01(1f - triggerChargeDistance / pawn.TotalPathLength);
				}
				if (triggerChargePercentage >= 0f && pawn.IsCharging && pawn.TotalPathProgressionPercent >= triggerChargePercentage)
				{
					OnPawnActionEnd();
					return;
				}
				if (pawn.TotalPathProgressionPercent == 0f && pawn.MoveAlongState == PresentationUnit.MoveAlongPathState.None)
				{
					OnPawnActionEnd();
					return;
				}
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
