/*
 * Turns the attacker, the defender or both to face their opponent, then ends after each turn
 * reports completion. StartUnitAction sets how many completions to wait for, two for Both and one
 * otherwise, and FaceEnemy handles each side, calling itself once per side for Both. Options and a
 * temporary animation speed multiplier come from UnitActionFaceEnemyParameters. The multiplier is
 * applied before turning and undone in OnFaceEnemyCompleted, which counts down and ends the action
 * at zero.
 */
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionFaceEnemy : UnitAction
	{
		public override void StartUnitAction()
		{
			base.StartUnitAction();
			if (this.actionScope == ActionScope.Both)
			{
				this.countToCompletion = 2;
			}
			else
			{
				this.countToCompletion = 1;
			}
			this.FaceEnemy(this.actionScope);
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
			}
		}

		private void FaceEnemy(ActionScope actionScope)
		{
			if (actionScope == ActionScope.Both)
			{
				this.FaceEnemy(ActionScope.Attacker);
				this.FaceEnemy(ActionScope.Defender);
				return;
			}
			// These defaults apply when no parameters were given: no explicit position,
			// NewDirection movement, an Unset face flag and a tolerance of 5.
			WorldPosition enemyPosition = WorldPosition.Invalid;
			bool useDummyAngle = false;
			FormationMoveBehaviour faceEnemyMoveBehaviour = FormationMoveBehaviour.NewDirection;
			FaceEnemyBehaviourFlag faceEnemyBehaviour = FaceEnemyBehaviourFlag.Unset;
			float epsilon = 5f;
			if (this.Parameters != null)
			{
				UnitActionFaceEnemyParameters unitActionFaceEnemyParameters = this.Parameters as UnitActionFaceEnemyParameters;
				enemyPosition = unitActionFaceEnemyParameters.EnemyPosition;
				useDummyAngle = unitActionFaceEnemyParameters.UseDummyAngle;
				faceEnemyMoveBehaviour = unitActionFaceEnemyParameters.MoveBehaviour;
				faceEnemyBehaviour = unitActionFaceEnemyParameters.FaceEnemyBehaviour;
				this.speedMultiplier = unitActionFaceEnemyParameters.SpeedMultiplier;
				epsilon = unitActionFaceEnemyParameters.Epsilon;
			}
			else
			{
				Diagnostics.LogWarning("[PresentationChoreography] No parameters have been send to Action {0}.", new object[]
				{
					this
				});
			}
			PresentationUnit presentationUnit = null;
			PresentationUnit enemyUnit = null;
			if (actionScope == ActionScope.Attacker)
			{
				presentationUnit = this.AttackerBattleUnit.PresentationUnit;
				enemyUnit = ((this.DefenderBattleUnit == null) ? null : this.DefenderBattleUnit.PresentationUnit);
			}
			else if (actionScope == ActionScope.Defender)
			{
				// A defender that cannot retaliate does not turn. It still reports one completion,
				// so a Both counter can still reach zero. Its speed is scaled first so that the
				// inverse scaling in OnFaceEnemyCompleted leaves it unchanged overall.
				if (!this.DefenderBattleUnit.CanRetaliate)
				{
					if (this.speedMultiplier != 1f)
					{
						this.DefenderBattleUnit.PresentationUnit.ApplyAnimationSpeedMultiplier(this.speedMultiplier);
					}
					this.OnFaceEnemyCompleted(this.DefenderBattleUnit.PresentationUnit);
					return;
				}
				presentationUnit = this.DefenderBattleUnit.PresentationUnit;
				enemyUnit = this.AttackerBattleUnit.PresentationUnit;
			}
			// Without an explicit enemy position, the target is the tile of the last step on the
			// enemy's current movement path, or the enemy's current position when that path has no
			// steps.
			if (!enemyPosition.IsWorldPositionValid())
			{
				if (enemyUnit.CurrentMovementPath.StepCount > 0)
				{
					enemyPosition = new WorldPosition(enemyUnit.CurrentMovementPath.Steps[enemyUnit.CurrentMovementPath.StepCount - 1].TileIndex);
				}
				else
				{
					enemyPosition = enemyUnit.WorldPosition;
				}
			}
			// A multiplier of 2, for example, doubles the animation speed here, and
			// OnFaceEnemyCompleted applies 0.5 to undo it.
			if (this.speedMultiplier != 1f)
			{
				presentationUnit.ApplyAnimationSpeedMultiplier(this.speedMultiplier);
			}
			presentationUnit.DoFaceEnemy(enemyUnit, enemyPosition, useDummyAngle, faceEnemyMoveBehaviour, faceEnemyBehaviour, new UnitActionComplete(this.OnFaceEnemyCompleted), epsilon);
		}

		private void OnFaceEnemyCompleted(PresentationUnit unit)
		{
			if (this.speedMultiplier != 1f)
			{
				unit.ApplyAnimationSpeedMultiplier(1f / this.speedMultiplier);
			}
			this.countToCompletion--;
			// For Both, the first completion leaves 1 and the second reaches 0 and ends the
			// action.
			if (this.countToCompletion == 0)
			{
				this.OnUnitActionEnd();
			}
		}

		private int countToCompletion;

		/// <summary>
		/// A value of 1 means no speed change. It is kept in a field so the completion callback can
		/// apply the inverse.
		/// </summary>
		private float speedMultiplier = 1f;
	}
}
