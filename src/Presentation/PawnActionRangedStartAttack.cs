using System;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Makes a pawn shoot at a target: registers the pawn's ranged fight sequence (which the fire
	/// projectile alteration reads to aim), turns the pawn toward the target if asked, and plays one
	/// attack. Each attack loop that sends projectiles raises <see cref="ProjectileLoopIndex"/> and
	/// <see cref="FirstProjectileLoopSent"/> with the flight duration of its first projectile, which
	/// PawnActionWaitProjectile waits on.
	/// </summary>
	public class PawnActionRangedStartAttack : PawnAction
	{
		private PresentationPawn target;

		private bool waitAttackEnd;

		private bool isWaitingForNewLoop;

		private bool isAttackCompleted;

		/// <summary>
		/// Raised with the flight duration of the first projectile of each attack loop.
		/// </summary>
		public event Action<float> FirstProjectileLoopSent;

		/// <summary>
		/// The index of the last attack loop that sent a projectile; -1 until the first one is sent.
		/// </summary>
		public int ProjectileLoopIndex { get; private set; } = -1;

		/// <summary>
		/// True once the attack animation has reported its start.
		/// </summary>
		public bool HasAttackStarted { get; private set; }

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			this.ProjectileLoopIndex = -1;
			this.HasAttackStarted = false;
			this.isAttackCompleted = false;
			this.isWaitingForNewLoop = true;
			PawnActionRangedStartAttackParameters parameters = this.Parameters as PawnActionRangedStartAttackParameters;
			if (parameters == null || this.pawn == null || this.pawn.IsDead || parameters.Target == null)
			{
				this.OnPawnActionEnd();
				return;
			}

			this.target = parameters.Target;
			this.waitAttackEnd = parameters.WaitAttackEnd;
			PawnRangedFightSequence sequence = new PawnRangedFightSequence(this.pawn, this.target, parameters.Dies, false, false, 0f);
			// Only one sequence per shooter: a new attack replaces the previous one.
			PresentationChoreographyController.RangedFightSequencesByPawn[this.pawn] = sequence;
			this.pawn.ProjectileSent += this.Pawn_ProjectileSent;
			this.pawn.StopIdleAlt();
			if (parameters.LookAtTarget && !this.pawn.AvoidPawnFacingStaticRotation)
			{
				this.pawn.SetPositionToLook(this.target.Transform.position, 1f, false);
			}

			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionRangedStartAttack {this.pawn} shoots at {this.target} at {UnityEngine.Time.frameCount}.");
			}

			this.pawn.AttackFSM.Start(1, false, parameters.UseAltAttack, false, this.OnAttackStarted, this.OnAttackCompleted);
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (this.ActionStatus == ActionStatus.Ended)
			{
				return;
			}

			if (this.pawn == null || this.pawn.IsDead || this.isAttackCompleted || (!this.waitAttackEnd && this.ProjectileLoopIndex >= 0))
			{
				this.OnPawnActionEnd();
			}
		}

		public override void OnPawnActionEnd()
		{
			// A simple attack completes as its attack state starts, before its shot: the action
			// keeps listening until its first projectile loop is sent.
			if (this.pawn != null && this.ProjectileLoopIndex >= 0)
			{
				this.pawn.ProjectileSent -= this.Pawn_ProjectileSent;
			}

			base.OnPawnActionEnd();
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
			}
		}

		private void OnAttackStarted(PresentationPawn attacker)
		{
			// A prepared attack reports each new loop here; the next projectile starts a new loop.
			if (this.HasAttackStarted && this.ProjectileLoopIndex >= 0)
			{
				this.isWaitingForNewLoop = true;
			}

			this.HasAttackStarted = true;
		}

		private void OnAttackCompleted(PresentationPawn attacker)
		{
			this.isAttackCompleted = true;
		}

		private void Pawn_ProjectileSent(float duration)
		{
			if (!this.isWaitingForNewLoop)
			{
				return;
			}

			this.isWaitingForNewLoop = false;
			this.HasAttackStarted = true;
			this.ProjectileLoopIndex++;
			if (this.ActionStatus == ActionStatus.Ended)
			{
				this.pawn.ProjectileSent -= this.Pawn_ProjectileSent;
			}

			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionRangedStartAttack {this.pawn} projectile loop {this.ProjectileLoopIndex} sent ({duration} s) at {UnityEngine.Time.frameCount}.");
			}

			this.FirstProjectileLoopSent?.Invoke(duration);
		}
	}
}
