/*
 * Turns movement-state-machine banking on or off as the parameters ask, then ends within the same
 * call. A missing pawn, missing parameters or parameters of another type end the action with no
 * change.
 */
using Cyrotor;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionSetAnimationBanking : PawnAction
	{
		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (this.pawn == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			if (this.Parameters == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			if (!(this.Parameters is PawnActionSetAnimationBankingParameters))
			{
				this.OnPawnActionEnd();
				return;
			}
			PawnActionSetAnimationBankingParameters pawnActionSetAnimationBankingParameters = (PawnActionSetAnimationBankingParameters)this.Parameters;
			// Both trailing flags are passed as true.
			this.pawn.MovementFSM.SetBankingEnable(pawnActionSetAnimationBankingParameters.EnableBanking, true, true);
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
