/*
 * Waits for another pawn action to finish. It ends as soon as the watched action is null or has
 * ActionStatus.Ended, checked once at start and again on every update. A timeout is reported to
 * the battle and logged unless EndActionOnFailSafeLifeTime is set.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitActionCompletion : PawnAction
	{
		private PawnAction pawnAction;

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			PawnActionWaitActionCompletionParameters pawnActionWaitActionCompletionParameters = Parameters as PawnActionWaitActionCompletionParameters;
			if (pawnActionWaitActionCompletionParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			pawnAction = pawnActionWaitActionCompletionParameters.PawnAction;
			if (pawnAction == null || pawnAction.ActionStatus == ActionStatus.Ended)
			{
				OnPawnActionEnd();
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (pawnAction == null || pawnAction.ActionStatus == ActionStatus.Ended)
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
