/*
 * Holds the fight until the involved pawns are free. StartUnitAction records whether the attacker
 * is charging, marks each scoped pawn's fight sequence as Pending, and checks availability;
 * UpdateUnitAction keeps checking until ArePawnsAvailable holds. On end it warns if a charged
 * defender is not ready. It also subscribes the controller's formation-broken handler on the
 * defender, which UnitActionRangedPostFightSequence later removes. A missing defender unit is
 * tolerated throughout; the attacker unit is assumed present.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;
    using System;

    public class UnitActionWaitForPawnsAvailability : UnitAction
    {
        private bool attackerIsCharging;

        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            // This is read once at start. Both the availability checks and the warning on end use
            // this snapshot, not a live value.
            this.attackerIsCharging = base.AttackerBattleUnit.PresentationUnit.IsCharging;
            if (base.actionScope == ActionScope.Attacker || base.actionScope == ActionScope.Both)
            {
                for (int i = base.AttackerBattleUnit.PresentationUnit.Pawns.Count - 1; i >= 0; i--)
                {
                    base.AttackerBattleUnit.PresentationUnit.Pawns[i].SetCurrentFightSequence(FightType.Pending);
                }
            }
            // The defender unit may be absent, so its pawns are touched only when it exists.
            if ((base.actionScope == ActionScope.Defender || base.actionScope == ActionScope.Both) && base.DefenderBattleUnit != null)
            {
                for (int j = base.DefenderBattleUnit.PresentationUnit.Pawns.Count - 1; j >= 0; j--)
                {
                    base.DefenderBattleUnit.PresentationUnit.Pawns[j].SetCurrentFightSequence(FightType.Pending);
                }
            }
            if (this.ArePawnsAvailable())
            {
                base.OnUnitActionEnd();
            }
        }

        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();
            if (this.ArePawnsAvailable())
            {
                base.OnUnitActionEnd();
            }
        }

        protected override void OnUnitActionEnd()
        {
            if (base.DefenderBattleUnit != null)
            {
                // This only logs; the action still ends and the handler is still attached.
                if (this.attackerIsCharging && !base.DefenderBattleUnit.PresentationUnit.AreAllPawnsAvailable(false, false, true, false))
                {
                    Diagnostics.LogWarning("Defender {0} is not ready to receive a charge", new object[] { base.DefenderBattleUnit });
                }
                // This subscription lasts past this action and is removed in
                // UnitActionRangedPostFightSequence for a surviving defender.
                base.DefenderBattleUnit.PresentationUnit.OnFormationBroken += new Action<PresentationUnit>(PresentationChoreographyController.OnDefenderFormationBroken);
            }
            base.OnUnitActionEnd();
        }

        protected override void OnTimedOut()
        {
            this.battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
            }
        }

        private bool ArePawnsAvailable()
        {
            // A pending availability wait fails first; only then must all attacker pawns be
            // available. The charging snapshot is passed as the second flag.
            if (base.actionScope == ActionScope.Attacker || base.actionScope == ActionScope.Both)
            {
                if (base.AttackerBattleUnit.PresentationUnit.IsWaitingForPawnAvailability(false, false, true))
                {
                    return false;
                }
                if (!base.AttackerBattleUnit.PresentationUnit.AreAllPawnsAvailable(false, this.attackerIsCharging, true, true))
                {
                    return false;
                }
            }
            if (base.actionScope == ActionScope.Defender || base.actionScope == ActionScope.Both)
            {
                // A charging attacker means defender readiness is not awaited. With Defender-only
                // scope this returns true at once, and the only trace is the warning on end.
                if (this.attackerIsCharging)
                {
                    return true;
                }
                // No defender unit counts as available, matching the null guards above.
                if (base.DefenderBattleUnit == null)
                {
                    return true;
                }
                if (base.DefenderBattleUnit.PresentationUnit.IsWaitingForPawnAvailability(false, false, true))
                {
                    return false;
                }
                if (!base.DefenderBattleUnit.PresentationUnit.AreAllPawnsAvailable(false, false, true, true))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
