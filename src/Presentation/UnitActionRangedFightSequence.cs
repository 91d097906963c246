using System.Collections.Generic;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// A unit's ranged volley on another unit. Every attacker pawn shoots at a defender pawn; the
	/// defenders that the fight kills are shared among the shooters (one each, then round the
	/// shooters again) and die once the projectile of their shooter has landed. The UI
	/// synchronisation point is reached when every shooter's projectile has landed, and the action
	/// ends when all pawn actions are over.
	/// </summary>
	public class UnitActionRangedFightSequence : UnitAction
	{
		private int attackerPawnsToKill;

		private int defenderPawnsToKill;

		private PresentationUnitsFightData fightData;

		/// <summary>
		/// Counts the projectile waits whose UI synchronisation point has not been reached yet.
		/// </summary>
		private int remainingUISynchronizationPoint;

		public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
		{
			base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
			this.attackerPawnsToKill = fightSequence.AttackerPawnsToKill;
			this.defenderPawnsToKill = fightSequence.DefenderPawnsToKill;
		}

		public override void StartUnitAction()
		{
			base.StartUnitAction();
			List<PresentationPawn> attackerPawns = new List<PresentationPawn>(this.AttackerBattleUnit.PresentationUnit.Pawns);
			List<PresentationPawn> defenderPawns = PresentationChoreographyController.GetDefenderAvailablePawns(this.DefenderBattleUnit, this.defenderPawnsToKill);
			this.fightData = new PresentationUnitsFightData(this.AttackerBattleUnit, this.DefenderBattleUnit, new List<PawnPair>(), this.attackerPawnsToKill, this.defenderPawnsToKill, attackerPawns, defenderPawns);
			this.fightData.IsAttackerRanged = true;
			PresentationChoreographyController.AddFightData((Cyrotor.Mercury.Simulation.SimulationEntityGUID)this.AttackerBattleUnit.SimulationEntityGuid, this.fightData);
			this.AttackerBattleUnit.FightData = this.fightData;
			this.DefenderBattleUnit.FightData = this.fightData;
			int attackerCount = attackerPawns.Count;
			int defenderCount = defenderPawns.Count;
			if (attackerCount == 0 || defenderCount == 0)
			{
				// Nobody shoots or nobody can be hit: the UI is released at once.
				PresentationChoreographyController.OnUISynchronizationPointReached(this.fightData);
				this.OnUnitActionEnd();
				return;
			}

			int victimCount = System.Math.Min(this.defenderPawnsToKill, defenderCount);
			for (int attackerIndex = 0; attackerIndex < attackerCount; attackerIndex++)
			{
				PresentationPawn shooter = attackerPawns[attackerIndex];
				// A shooter aims at the first defender it kills, or at a defender that survives.
				PresentationPawn target = defenderPawns[attackerIndex % defenderCount];
				bool isDeadly = attackerIndex < victimCount;
				PawnActionRangedStartAttack rangedAttack = this.CreatePawnAction<PawnActionRangedStartAttack>(shooter, ActionScope.Attacker, false, attackerIndex);
				rangedAttack.SetPawnActionParameters(new PawnActionRangedStartAttackParameters(shooter, target, isDeadly, true, true));
				PawnActionWaitProjectile waitProjectile = this.CreatePawnAction<PawnActionWaitProjectile>(shooter, ActionScope.Both, true, attackerIndex);
				waitProjectile.SetPawnActionParameters(new PawnActionWaitProjectileParameters(true, rangedAttack, 0));
				waitProjectile.UISynchronizationPointReached = this.OnPawnActionUISynchronizationPoint;
				this.remainingUISynchronizationPoint++;
				for (int victimIndex = attackerIndex; victimIndex < victimCount; victimIndex += attackerCount)
				{
					PawnActionKillPawn killPawn = this.CreatePawnAction<PawnActionKillPawn>(defenderPawns[victimIndex], ActionScope.Defender, false, attackerIndex);
					killPawn.SetPawnActionParameters(new PawnActionKillPawnParameters(shooter, true, false));
				}
			}

			this.StartPawnActions();
		}

		public override void UpdateUnitAction()
		{
			base.UpdateUnitAction();
			if (this.ActionStatus == ActionStatus.Running)
			{
				this.UpdatePawnActions();
			}
		}

		protected override void OnPawnActionsEnd()
		{
			base.OnPawnActionsEnd();
			if (this.ActionStatus == ActionStatus.Running)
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

		private void OnPawnActionUISynchronizationPoint(PawnActionWithUISynchronizationPoint pawnAction)
		{
			// Detached first, so that one wait cannot count twice.
			pawnAction.UISynchronizationPointReached = null;
			this.remainingUISynchronizationPoint--;
			if (this.remainingUISynchronizationPoint <= 0)
			{
				PresentationChoreographyController.OnUISynchronizationPointReached(this.fightData);
			}
		}
	}
}
