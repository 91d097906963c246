/*
 * Turns every pawn of the attacker or the defender toward a world point, then ends once each pawn
 * reports that its rotation is done. StartUnitAction picks the unit from the scope and reads
 * UnitActionLookAtParameters. It sets the counter to the pawn count and asks each pawn to rotate,
 * with OnPawnRotationCompleted as the callback that counts down to zero.
 */
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
	internal class UnitActionLookAt : UnitAction
	{
		public override void StartUnitAction()
		{
			base.StartUnitAction();
			PresentationUnit presentationUnit;
			if (this.actionScope == ActionScope.Attacker)
			{
				presentationUnit = this.AttackerBattleUnit.PresentationUnit;
			}
			else if (this.actionScope == ActionScope.Defender)
			{
				presentationUnit = this.DefenderBattleUnit.PresentationUnit;
			}
			else
			{
				// For Both or any other scope, the method logs and returns without ending the
				// action, so only the time-out path can finish it.
				Diagnostics.LogError("UnitActionLookAt unsupported scopre");
				return;
			}
			UnitActionLookAtParameters unitActionLookAtParameters = this.Parameters as UnitActionLookAtParameters;
			if (unitActionLookAtParameters == null)
			{
				Diagnostics.LogError("UnitActionLookAtParameters invalid");
				return;
			}
			int count = presentationUnit.Pawns.Count;
			// The counter is set before the loop, so completions reported during the loop count
			// down from the full number.
			this.countToCompletion = count;
			for (int i = 0; i < count; i++)
			{
				PresentationPawn presentationPawn = presentationUnit.Pawns[i];
				UnityEngine.Vector3 facingDirection = presentationPawn.GetFacingDirection(unitActionLookAtParameters.Target);
				// The delay is used only when FastRotate is false.
				presentationPawn.SetDirectionToLook(facingDirection, unitActionLookAtParameters.Epsilon, unitActionLookAtParameters.Delay && !unitActionLookAtParameters.FastRotate, unitActionLookAtParameters.RotationPolicy, new PawnActionComplete(this.OnPawnRotationCompleted));
			}
			// A unit with no pawns gives a count of 0 and never gets a callback, so it ends here.
			// The status check keeps the action from ending twice when callbacks already brought
			// the counter to zero and ended it.
			if (this.countToCompletion == 0 && this.actionStatus != ActionStatus.Ended)
			{
				this.OnUnitActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
			}
		}

		private void OnPawnRotationCompleted(PresentationPawn pawn)
		{
			this.countToCompletion--;
			if (this.countToCompletion == 0)
			{
				this.OnUnitActionEnd();
			}
		}

		private int countToCompletion;
	}
}
