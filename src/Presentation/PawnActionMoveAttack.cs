/*
 * Sends an attacker along its melee fight sequence's attacker path toward the defender and ends
 * when the movement completes. The movement type and speed are chosen from the pawn's kind and
 * charge state. Cavalry always charge at 0.6 of speed. Back-row cavalry are also delayed.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMoveAttack : PawnAction
	{
		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (this.Parameters == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			PawnActionMoveAttackParameters pawnActionMoveAttackParameters = this.Parameters as PawnActionMoveAttackParameters;
			if (pawnActionMoveAttackParameters == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			if (pawnActionMoveAttackParameters.PawnMeleeFightSequence.AttackerPath == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			if (this.pawn == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			// The flag can only switch charging on; a false value leaves the pawn's current
			// charging state as it is.
			if (pawnActionMoveAttackParameters.StartNewAttackerCharge)
			{
				this.pawn.IsCharging = true;
			}
			PresentationPawn defenderPawn = pawnActionMoveAttackParameters.PawnMeleeFightSequence.Pair.DefenderPawn;
			UnitMovementType movementType = UnitMovementType.Move;
			float maxSpeedPercentage = 0f;
			// Cavalry skip both the infantry speed logic and path smoothing.
			if (this.pawn.IsCavalry)
			{
				movementType = UnitMovementType.Charge;
				maxSpeedPercentage = 0.6f;
			}
			else
			{
				// An infantry attacker that was already charging keeps its unit's movement type
				// unless that type is plain Move; the speed stays 0.
				if (pawnActionMoveAttackParameters.AttackerWasChargingBefore && this.pawn.PresentationUnit.MovementType != UnitMovementType.Move)
				{
					movementType = this.pawn.PresentationUnit.MovementType;
				}
				else if (this.pawn.IsCharging || pawnActionMoveAttackParameters.StartNewAttackerCharge)
				{
					// For a charge, the speed comes from the path over the charge distance and
					// never drops below half. For example, a computed 0.3 becomes 0.5.
					maxSpeedPercentage = PresentationChoreographyController.ComputeSpeedPercentageFromPath(pawnActionMoveAttackParameters.PawnMeleeFightSequence.AttackerPath, PresentationChoreographyController.ChargeFightDistance);
					maxSpeedPercentage = Mathf.Max(0.5f, maxSpeedPercentage);
				}
				else
				{
					// A non-charging infantry attacker uses Attack movement at speed 0.
					movementType = UnitMovementType.Attack;
				}
				// Smoothing needs more than two points; a two-point path stays straight.
				if (pawnActionMoveAttackParameters.PawnMeleeFightSequence.AttackerPath.Count > 2)
				{
					this.pawn.SmoothCurve(pawnActionMoveAttackParameters.PawnMeleeFightSequence.AttackerPath, pawnActionMoveAttackParameters.PawnMeleeFightSequence.Pair.IsPreFightPair, 0f - 1f);
				}
			}
			// Without a defender the pawn still moves, but it has no end-of-path rotation target.
			Transform endOfPathRotationTarget = null;
			if (defenderPawn != null)
			{
				endOfPathRotationTarget = defenderPawn.Transform;
			}
			else
			{
				Diagnostics.LogWarning("[PresentationChoreography] MoveAlongPoints has an invalid defender!");
			}
			PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(pawnActionMoveAttackParameters.PawnMeleeFightSequence.AttackerPath, movementType, maxSpeedPercentage, !this.pawn.IsCharging, false, true, false, endOfPathRotationTarget, 2147483647);
			// Only cavalry outside the first row wait the configured back-row delay before moving.
			if (this.pawn.IsCavalry && this.pawn.Dummy.RowIndex != 0)
			{
				moveAlongPoints.UseDelay = true;
				moveAlongPoints.ForceDelay = PresentationChoreographyController.CavalryBackRowsDelay;
			}
			this.pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(this.OnMovementCompleted));
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (this.pawn == null || this.pawn.IsDead)
			{
				this.OnPawnActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
			}
		}

		private void OnMovementCompleted(PresentationPawn pawn)
		{
			this.OnPawnActionEnd();
		}
	}
}
