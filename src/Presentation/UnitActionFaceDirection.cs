/*
 * Turns one battle unit toward a direction given in UnitActionFaceDirectionParameters, then ends
 * once none of its pawns is still turning. StartUnitAction ends right away when the parameters are
 * missing or of another type. UpdateUnitAction polls the unit each frame until the turning stops.
 */
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionFaceDirection : UnitAction
	{
		public override void StartUnitAction()
		{
			base.StartUnitAction();
			if (this.Parameters == null)
			{
				this.OnUnitActionEnd();
				return;
			}
			this.unitActionFaceDirectionParameters = (this.Parameters as UnitActionFaceDirectionParameters);
			if (this.unitActionFaceDirectionParameters == null)
			{
				this.OnUnitActionEnd();
				return;
			}
			// Of the parameters, only BattleUnit and Direction are used here, and the move
			// behaviour passed is always MoveToDummyFormation.
			this.unitActionFaceDirectionParameters.BattleUnit.PresentationUnit.DoRotateToDirection(this.unitActionFaceDirectionParameters.Direction, FormationMoveBehaviour.MoveToDummyFormation, null);
		}

		public override void UpdateUnitAction()
		{
			base.UpdateUnitAction();
			// When the battle unit or its presentation unit is null, this check never ends the
			// action.
			if (this.unitActionFaceDirectionParameters.BattleUnit != null && this.unitActionFaceDirectionParameters.BattleUnit.PresentationUnit != null && !this.unitActionFaceDirectionParameters.BattleUnit.PresentationUnit.IsAnyPawnTurning())
			{
				this.OnUnitActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			// The time-out is always reported to the battle, but the error is logged only when
			// EndActionOnFailSafeLifeTime is false.
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
			}
		}

		private UnitActionFaceDirectionParameters unitActionFaceDirectionParameters;
	}
}
