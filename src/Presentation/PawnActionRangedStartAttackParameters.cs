namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Parameters of a ranged attack by one pawn on one target. Dies marks the shot as deadly for
	/// the projectile's impact; the kill itself is left to the actions that follow.
	/// </summary>
	public class PawnActionRangedStartAttackParameters : PresentationChoreographyActionParameters
	{
		public PresentationPawn Shooter;

		public PresentationPawn Target;

		public bool Dies;

		/// <summary>
		/// Turns the shooter toward the target before it shoots.
		/// </summary>
		public bool LookAtTarget;

		/// <summary>
		/// Keeps the action running until the attack animation is over; otherwise it ends once the
		/// first projectile loop is sent.
		/// </summary>
		public bool WaitAttackEnd;

		public bool UseAltAttack;

		public PawnActionRangedStartAttackParameters(PresentationPawn shooter, PresentationPawn target, bool dies, bool lookAtTarget, bool waitAttackEnd, bool useAltAttack = false)
		{
			this.Shooter = shooter;
			this.Target = target;
			this.Dies = dies;
			this.LookAtTarget = lookAtTarget;
			this.WaitAttackEnd = waitAttackEnd;
			this.UseAltAttack = useAltAttack;
		}
	}
}
