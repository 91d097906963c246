/*
 * Closes a ranged fight sequence. CreateUnitAction caches both units and decides whether the
 * planned kills wipe out the defender. When the defender survives, StartUnitAction clears its
 * protect animation and look-at rotation, may start a formation rebalance, and unhooks the
 * formation-broken handler. It then cleans up battling pairs. The action ends inside
 * StartUnitAction unless a rebalance was started; in that case UpdateUnitAction polls until no
 * defender pawn is moving or turning.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;
    using System;

    public class UnitActionRangedPostFightSequence : UnitAction
    {
        private PresentationUnit attackerUnit;
        private PresentationUnit defenderUnit;
        private bool defenderUnitDies;
        private bool waitForFormationBalance;

        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            PresentationBattleUnit battleUnit = fightSequence.AttackerBattleUnit;
            this.attackerUnit = battleUnit.PresentationUnit;
            PresentationBattleUnit defenderBattleUnit = fightSequence.DefenderBattleUnit;
            this.defenderUnit = defenderBattleUnit.PresentationUnit;
            // Example: 5 kills against 5 pawns gives true, so the surviving-defender cleanup is
            // skipped; 3 kills against 5 pawns gives false.
            this.defenderUnitDies = fightSequence.DefenderPawnsToKill >= this.defenderUnit.Pawns.Count;
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            // Cleared at every start; it turns true only when a rebalance is launched below.
            this.waitForFormationBalance = false;
            if (!this.defenderUnitDies)
            {
                int count = this.defenderUnit.Pawns.Count;
                for (int i = 0; i < count; i++)
                {
                    this.defenderUnit.Pawns[i].SetProtectAnimation(ProtectAnimationType.None, false, null);
                    this.defenderUnit.Pawns[i].StopRotation(PawnRotationType.LookAtPawn);
                }
                if (this.defenderUnit.ShouldUseFormationBehaviour(false))
                {
                    this.waitForFormationBalance = true;
                    this.defenderUnit.DoBalanceFormation(true, false);
                }
                // This undoes the subscription made when UnitActionWaitForPawnsAvailability ends.
                // It is skipped for a defender that dies.
                this.defenderUnit.OnFormationBroken -= new Action<PresentationUnit>(PresentationChoreographyController.OnDefenderFormationBroken);
            }
            PresentationChoreographyController.CleanUpBattlingPairsForMaterials(this.attackerUnit, this.defenderUnit);
            // With no rebalance there is nothing left to wait for, so the action ends within its
            // start call.
            if (!this.waitForFormationBalance)
            {
                base.OnUnitActionEnd();
            }
        }

        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();
            if (this.waitForFormationBalance)
            {
                // Both moving and turning must have stopped before the action ends; while either
                // goes on, each update returns early.
                if (this.defenderUnit.IsAnyPawnMoving(false))
                {
                    return;
                }
                else if (this.defenderUnit.IsAnyPawnTurning())
                {
                    return;
                }
                else
                {
                    this.waitForFormationBalance = false;
                    base.OnUnitActionEnd();
                }
            }
        }

        protected override void OnTimedOut()
        {
            // The battle is told of the timeout every time; the error is logged only when
            // fail-safe lifetime ending is off.
            this.battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
            }
        }
    }
}
