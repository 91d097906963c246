/*
 * Pawn action that waits while the pawn is turning with a rotation animation, optionally of one
 * rotation type, and ends as soon as that no longer holds.
 */
namespace Cyrotor.Mercury.Presentation
{
	using UnityEngine;

	public class PawnActionWaitTurnEnd : PawnAction
	{
		private PawnRotationType rotationType;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			PawnActionWaitTurnEndParameters actionParameters = Parameters as PawnActionWaitTurnEndParameters;
			if (actionParameters != null)
			{
				rotationType = actionParameters.RotationType;
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();

			// With rotationType None only the turning and animation checks apply; otherwise a
			// different current rotation type also ends the wait.
			if (!pawn.IsTurning || !pawn.RotationFSM.UseRotationAnimation || (pawn.RotationFSM.RotationType != rotationType && rotationType != PawnRotationType.None))
			{
				OnPawnActionEnd();
				return;
			}
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut(); // Notify the presentation battle of the failure

			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}
	}
}
