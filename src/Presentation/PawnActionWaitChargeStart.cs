/*
 * Ends once the pawn is moving and not turning, checked at start and on each update; until then it
 * waits up to its timeout, which is reported to the battle.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitChargeStart : PawnAction
	{
		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (pawn.IsMoving() && !pawn.IsTurning)
			{
				OnPawnActionEnd();
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (pawn.IsMoving() && !pawn.IsTurning)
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
