/*
 * Pawn action that asks the pawn to report when a sub-pawn's animation reaches a target progress,
 * then ends on the next update after that report. Missing or wrongly typed parameters end the
 * action at once. The callback only sets a flag, and UpdatePawnAction turns that flag into the end
 * of the action.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitStateCompletion : PawnAction
	{
		private bool stateCompleted;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			if(Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			PawnActionWaitStateCompletionParameters actionParameters = Parameters as PawnActionWaitStateCompletionParameters;
			if (actionParameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			pawn.DoWaitForAnimationCompletion(actionParameters.SubPawn, StateCompleted, actionParameters.TargetProgress, actionParameters.CurrentLoopOnly);
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			// Set by StateCompleted; until then each update only runs the base update.
			if (stateCompleted)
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

		private void StateCompleted(PresentationPawn presentationPawn)
		{
			stateCompleted = true;
		}
	}
}
