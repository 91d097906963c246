/*
 * Moves a pawn along the point list supplied by PawnActionMoveParameters, applying its charging
 * flag first, and ends when the movement callback fires. Missing or wrongly typed parameters, or a
 * dead pawn, end the action at once. Update ends it as soon as the pawn is gone or dead.
 */
using Cyrotor;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMove : PawnAction
	{
		private float timeStarted;

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (this.Parameters == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			PawnActionMoveParameters pawnActionMoveParameters = this.Parameters as PawnActionMoveParameters;
			if (pawnActionMoveParameters == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			// The start time is recorded before the dead-pawn check.
			this.timeStarted = Time.time;
			if (this.pawn.IsDead)
			{
				this.OnPawnActionEnd();
				return;
			}
			this.pawn.IsCharging = pawnActionMoveParameters.IsCharging;
			this.pawn.DoMoveAlongPoints(ref pawnActionMoveParameters.MoveAlongPoints, new PawnActionComplete(this.OnMovementCompleted));
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (this.pawn == null || this.pawn.IsDead)
			{
				this.OnPawnActionEnd();
			}
		}

		/// <summary>
		/// On timeout the battle is notified, and an error is logged unless the fail-safe lifetime
		/// already ends the action.
		/// </summary>
		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
			}
		}

		private void OnMovementCompleted(PresentationPawn pawn)
		{
			this.OnPawnActionEnd();
		}
	}
}
