/*
 * Plays a hit reaction on the acting pawn and ends when the pawn's hit callback fires. It ends at
 * once without a hit when the parameters are missing or of the wrong type, when a hit is already
 * running, or when SkipIfProtecting is set and the pawn is protecting. A timeout is reported to
 * the battle.
 */
using Cyrotor.Mercury.Data.World;
using UnityEngine;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionTriggerHit : PawnAction
	{
		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			PawnActionTriggerHitParameters pawnActionTriggerHitParameters = Parameters as PawnActionTriggerHitParameters;
			if (pawnActionTriggerHitParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			bool isFrontHit = pawnActionTriggerHitParameters.IsFrontHit;
			if (pawn.HitFSM.IsRunning)
			{
				OnPawnActionEnd();
				return;
			}
			if (pawnActionTriggerHitParameters.SkipIfProtecting && pawn.ProtectFSM.IsRunning)
			{
				OnPawnActionEnd();
				return;
			}
			// Stays Vector3.zero without a striker, or for a striker that can only multi-kill
			// ranged. Otherwise it uses the first projectile destination of the striker's ranged
			// sequence, falling back to the striker's position.
			Vector3 firstProjectileDestination = Vector3.zero;
			if (pawnActionTriggerHitParameters.Striker != null && !PresentationChoreographyController.CanPawnOnlyMultiKillRanged(pawnActionTriggerHitParameters.Striker))
			{
				if (PresentationChoreographyController.RangedFightSequencesByPawn.TryGetValue(pawnActionTriggerHitParameters.Striker, out var value))
				{
					firstProjectileDestination = value.FirstProjectileDestination;
				}
				else
				{
					firstProjectileDestination = pawnActionTriggerHitParameters.Striker.Transform.position;
				}
			}
			pawn.DoTriggerHit(isFrontHit, pawnActionTriggerHitParameters.IsFromCharge, pawnActionTriggerHitParameters.NeedsProtection, firstProjectileDestination, PawnHit);
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}

		private void PawnHit(PresentationPawn presentationPawn)
		{
			OnPawnActionEnd();
		}
	}
}
