/*
 * Pawn action that waits until the pawn reports that its sub-pawns match an animation state tag,
 * passing on the tag, sub-pawn set, required capability and match mode from its parameters. Here
 * the match callback ends the action directly, so the update adds nothing to the base. Missing or
 * wrongly typed parameters end it at once.
 */
namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor.Mercury.Data.World;
	using UnityEngine;

	public class PawnActionWaitStateWithTag : PawnAction
	{
		private float time;
		private PawnActionWaitStateWithTagParameters parameters;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			if(Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			parameters = Parameters as PawnActionWaitStateWithTagParameters;
			if(parameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			time = Time.time;
			pawn.DoWaitForAnimationState(parameters.TagID, parameters.SubPawns, parameters.SubPawnsCount, new PawnActionComplete(OnAnimationStateMatch), parameters.RequiredCapability, parameters.Flag, parameters.AllSubPawns);
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut(); // Notify the presentation battle of the failure

			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}

		private void OnAnimationStateMatch(PresentationPawn pawn)
		{
			OnPawnActionEnd();
		}
	}
}
