/*
 * Ends the action when the pawn stops moving, checking once at start and then on every update.
 * IgnoreToIdleWait is passed to IsMoving. It stays false unless Parameters is a
 * PawnActionWaitMoveEndParameters.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitMoveEnd : PawnAction
	{
		private bool ignoreToIdleWait;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			var parameter = this.Parameters as PawnActionWaitMoveEndParameters;
			if (parameter != null)
				ignoreToIdleWait = parameter.IgnoreToIdleWait;

			if (pawn.IsMoving(ignoreToIdleWait)) return;
			OnPawnActionEnd();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (!pawn.IsMoving(ignoreToIdleWait))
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

	public class PawnActionWaitMoveEndParameters : PresentationChoreographyActionParameters
	{
		public bool IgnoreToIdleWait;

		public PawnActionWaitMoveEndParameters(bool ignoreToIdleWait)
		{
			IgnoreToIdleWait = ignoreToIdleWait;
		}
	}
}
