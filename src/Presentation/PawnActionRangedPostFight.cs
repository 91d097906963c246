/*
 * Resets a pawn after ranged combat by setting its fight sequence to Pending and clearing its
 * choreography role. It then ends within the same start call.
 */
using Cyrotor;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionRangedPostFight : PawnAction
	{
		public override void StartPawnAction()
		{
			base.StartPawnAction();
			this.pawn.SetCurrentFightSequence(FightType.Pending);
			this.pawn.ChoreographyRole = ChoreographyRoleType.None;
			this.OnPawnActionEnd();
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
			}
		}
	}
}
