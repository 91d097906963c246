/*
 * Waits until the pawn's remaining path can be run within a time budget. When it can, the action
 * speeds up another pawn's animations by the ratio of budget to remaining run time, then ends.
 * StartPawnAction reads the parameters, takes the run speed for the unit's movement type, and
 * checks at once by calling UpdatePawnAction. RestoreAnimationSpeedMultiplier applies the inverse
 * ratio.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitMovementDurationRemaining : PawnAction
	{
		private float timeRemaining;
		private PresentationPawn pawnToSpeedUpWithDeficit;
		private float movementSpeed;
		private float animationSpeedMultiplier;

		public override void StartPawnAction()
		{
			base.StartPawnAction();

			var parameter = this.Parameters as PawnActionWaitMovementDurationRemainingParameters;
			// Parameters are cast with no null check, so they must be a
			// PawnActionWaitMovementDurationRemainingParameters before start.
			this.timeRemaining = parameter.TimeRemaining;
			this.pawnToSpeedUpWithDeficit = parameter.PawnToSpeedUpWithDeficit;
			this.movementSpeed = pawn.PresentationUnit.UnitDefinition.GetSafeMovementSpeed(UnitMovementHelper.GetRunSpeedPercentage(pawn.PresentationUnit.MovementType));

			this.UpdatePawnAction();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();

			if (!pawn.IsMoving())
			{
				OnPawnActionEnd();
				return;
			}

			// A zero path length keeps waiting instead of ending.
			if (pawn.MovementFSM.TotalPathLength == 0f)
			{
				return;
			}

			var remainingDistance = pawn.GetMovementDistanceRemaining();
			// No measurable distance left also keeps waiting. Only the checks below or a stopped
			// pawn end the action.
			if (remainingDistance <= float.Epsilon)
			{
				return;
			}

			// For example, 6 units left at speed 3 gives 2 seconds. That is within a 4-second
			// budget, so the action ends with a multiplier of 4 / 2 = 2.
			float remainingDuration = remainingDistance / this.movementSpeed;
			if (remainingDuration > this.timeRemaining)
			{
				return;
			}

			if (this.pawnToSpeedUpWithDeficit != null)
			{
				// A fixed multiplier of 3 is used when the remaining duration is zero.
				this.animationSpeedMultiplier = (remainingDuration != 0f) ? (this.timeRemaining / remainingDuration) : 3f;
				this.pawnToSpeedUpWithDeficit.ApplyAnimationSpeedMultiplier(this.animationSpeedMultiplier);
			}

			OnPawnActionEnd();
		}

		public void RestoreAnimationSpeedMultiplier(PresentationPawn pawn)
		{
			// animationSpeedMultiplier stays 0 when no speed-up was applied, so nothing is
			// restored. Otherwise a multiplier of 2 is undone by applying 0.5 to
			// pawnToSpeedUpWithDeficit.
			if (this.animationSpeedMultiplier != 0f)
				pawnToSpeedUpWithDeficit.ApplyAnimationSpeedMultiplier(1f / this.animationSpeedMultiplier);
		}

		protected override void OnTimedOut()
		{
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
			this.battle.OnTimeOut();
		}
	}

	public class PawnActionWaitMovementDurationRemainingParameters : PresentationChoreographyActionParameters
	{
		public float TimeRemaining;
		public PresentationPawn PawnToSpeedUpWithDeficit;

		public PawnActionWaitMovementDurationRemainingParameters(float timeRemaining,
			PresentationPawn pawnToSpeedUpWithDeficit)
		{
			TimeRemaining = timeRemaining;
			PawnToSpeedUpWithDeficit = pawnToSpeedUpWithDeficit;
		}
	}
}
