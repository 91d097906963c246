/*
 * After a cavalry fight, brings the surviving defender's pawns back into place facing an enemy
 * while surviving attacker pawns wait, and ends once those pawn actions finish. CreateUnitAction
 * must run first: it caches both units and decides from the fight's pawns-to-kill counts whether
 * each side is wiped out. StartUnitAction then queues pawn actions only when the defender
 * survives, and UpdateUnitAction drives them until OnPawnActionsEnd closes the action. Every end
 * goes through OnUnitActionEnd, which also clears the battling-pair materials of the two units.
 */
using System;

namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionCavalryPostFightSequence : UnitAction
	{
		public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
		{
			base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
			this.attackerBattleUnit = fightSequence.AttackerBattleUnit;
			this.defenderBattleUnit = fightSequence.DefenderBattleUnit;
			this.attackerUnit = fightSequence.AttackerBattleUnit.PresentationUnit;
			this.defenderUnit = fightSequence.DefenderBattleUnit.PresentationUnit;
			// A side counts as dying when its pawns to kill reach or exceed its current pawn
			// count; for example, 4 to kill with 4 pawns gives true. The check is made against the
			// pawn list as it stands when the action is created.
			this.attackerUnitDies = (fightSequence.AttackerPawnsToKill >= this.attackerUnit.Pawns.Count);
			this.defenderUnitDies = (fightSequence.DefenderPawnsToKill >= this.defenderUnit.Pawns.Count);
			// The former position stays Invalid when the defender is wiped out.
			this.formerDefenderPosition = WorldPosition.Invalid;
			if (!this.defenderUnitDies)
			{
				this.formerDefenderPosition = this.defenderUnit.WorldPosition;
			}
		}

		public override void StartUnitAction()
		{
			base.StartUnitAction();
			// With both sides wiped out there is nothing to animate, so the action ends at once.
			if (this.attackerUnitDies && this.defenderUnitDies)
			{
				this.OnUnitActionEnd();
				return;
			}
			int pawnActionCount = 0;
			if (!this.defenderUnitDies)
			{
				// Unsubscribes the choreography controller's formation-broken handler from the
				// surviving defender before its pawns move back.
				this.defenderUnit.OnFormationBroken -= new Action<PresentationUnit>(PresentationChoreographyController.OnDefenderFormationBroken);
				this.defenderUnit.IsMoveAndAttack = false;
				if (!this.attackerUnitDies)
				{
					// Each attacker pawn gets a blocking, Attacker-scoped wait-until-turn-end
					// action that keeps looking at its target.
					int attackerPawnCount = this.attackerUnit.Pawns.Count;
					for (int i = 0; i < attackerPawnCount; i++)
					{
						PresentationPawn pawn = this.attackerUnit.Pawns[i];
						PawnActionWaitTurnEndParameters pawnParameters = new PawnActionWaitTurnEndParameters(PawnRotationType.LookAt);
						this.CreatePawnAction<PawnActionWaitTurnEnd>(pawn, Mercury.Presentation.ActionScope.Attacker, true, -1).SetPawnActionParameters(pawnParameters);
						pawnActionCount++;
					}
				}
				PresentationUnit enemyToFace = this.defenderUnit.GetEnemyToFace(this.attackerUnit, true, null);
				int defenderPawnCount = this.defenderUnit.Pawns.Count;
				for (int j = 0; j < defenderPawnCount; j++)
				{
					PresentationPawn presentationPawn = this.defenderUnit.Pawns[j];
					// Dead defender pawns are skipped, so only live ones get a non-blocking return
					// action facing enemyToFace.
					if (!presentationPawn.IsDead)
					{
						PawnActionReturnPostFightParameters returnParameters = new PawnActionReturnPostFightParameters
						{
							UnitToFace = enemyToFace
						};
						this.CreatePawnAction<PawnActionReturnPostFight>(presentationPawn, Mercury.Presentation.ActionScope.Defender, false, -1).SetPawnActionParameters(returnParameters);
						pawnActionCount++;
					}
				}
			}
			// The count stays 0 when the defender dies, even if the attacker survives, or when no
			// defender pawn is alive. In that case the action ends here instead of starting pawn
			// actions.
			if (pawnActionCount > 0)
			{
				this.StartPawnActions();
				return;
			}
			this.OnUnitActionEnd();
		}

		public override void UpdateUnitAction()
		{
			base.UpdateUnitAction();
			this.UpdatePawnActions();
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
			}
		}

		protected override void OnPawnActionsEnd()
		{
			base.OnPawnActionsEnd();
			this.OnUnitActionEnd();
		}

		protected override void OnUnitActionEnd()
		{
			base.OnUnitActionEnd();
			PresentationChoreographyController.CleanUpBattlingPairsForMaterials(this.attackerUnit, this.defenderUnit);
		}


		private PresentationBattleUnit attackerBattleUnit;

		private PresentationBattleUnit defenderBattleUnit;

		private PresentationUnit attackerUnit;

		private PresentationUnit defenderUnit;

		private bool attackerUnitDies;

		private bool defenderUnitDies;

		private WorldPosition formerDefenderPosition;
	}
}
