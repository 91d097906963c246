/*
 * Ends when the unit reaches the tile a set number of steps before the end of its current movement
 * path. StartPawnAction picks the target tile. It ends at once when there is no path, the path has
 * no more steps than the distance, or the unit already stands on the final step's tile. Each
 * update compares the unit's world position with the target.
 */
using Cyrotor.Mercury.Simulation;
using Debug = UnityEngine.Debug;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitRemainingMovementTile : PawnAction
	{
		/// <summary>
		/// Used when Parameters isn't a PawnActionWaitRemainingMovementTileParameters.
		/// </summary>
		int tileDistance = 1;

		private WorldPosition worldPosition;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			var parameter = this.Parameters as PawnActionWaitRemainingMovementTileParameters;
			if (parameter != null)
				this.tileDistance = parameter.TileDistance;

			var steps = pawn.PresentationUnit.CurrentMovementPath.Steps;
			if (steps == null)
			{
				OnPawnActionEnd();
				return;
			}

			var stepCount = pawn.PresentationUnit.CurrentMovementPath.StepCount;

			if (stepCount <= this.tileDistance)
			{
				OnPawnActionEnd();
				return;
			}

			if (steps[stepCount - 1].TileIndex == pawn.PresentationUnit.WorldPosition.ToTileIndex())
			{
				OnPawnActionEnd();
				return;
			}

			// With 5 steps, a distance of 1 targets steps[4], the final step, and a distance of 2
			// targets steps[3].
			this.worldPosition = new WorldPosition(steps[stepCount - tileDistance].TileIndex);
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();

			if (pawn.PresentationUnit.WorldPosition == worldPosition)
			{
				OnPawnActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
		}
	}
}
