/*
 * Carries PawnActionWaitProjectile's inputs: the safeguard switch, the ranged attack action to
 * watch, and a loop index, default 0. The action's current loop index must be below that index for
 * any wait to happen.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitProjectileParameters : PresentationChoreographyActionParameters
	{
		public bool SafeguardFromMissingMecanimEvent;
		public PawnActionRangedStartAttack RangedAttackAction;
		public int ProjectileLoopIndex;

		public PawnActionWaitProjectileParameters(bool safeguardFromMissingMecanimEvent, PawnActionRangedStartAttack rangedAttackAction, int projectileLoopIndex = 0)
		{
			SafeguardFromMissingMecanimEvent = safeguardFromMissingMecanimEvent;
			RangedAttackAction = rangedAttackAction;
			ProjectileLoopIndex = projectileLoopIndex;
		}
	}
}
