/*
 * Waits until the attacker either is at the FromPosition of the fight sequence or has any pawn
 * moving. Whichever holds first ends the action. The same pair of checks runs at start and on each
 * update.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;
    using Cyrotor.Mercury;

    public class UnitActionWaitMoveStart : UnitAction
    {
        private PresentationUnit attackerUnit;
        private WorldPosition fromPosition;

        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            PresentationBattleUnit battleUnit = fightSequence.AttackerBattleUnit;
            this.attackerUnit = battleUnit.PresentationUnit;
            this.fromPosition = fightSequence.FromPosition;
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            // The position is tested first, so a unit already at FromPosition ends without the
            // movement query.
            if (this.attackerUnit.WorldPosition == this.fromPosition)
            {
                base.OnUnitActionEnd();
            }
            else if (this.attackerUnit.IsAnyPawnMoving(false))
            {
                base.OnUnitActionEnd();
            }
        }

        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();
            if (this.attackerUnit.WorldPosition == this.fromPosition)
            {
                base.OnUnitActionEnd();
            }
            else if (this.attackerUnit.IsAnyPawnMoving(false))
            {
                base.OnUnitActionEnd();
            }
        }

        protected override void OnTimedOut()
        {
            // The battle is notified every time; the error is logged only when fail-safe lifetime
            // ending is off.
            this.battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + this.ShortActionName + ") has timed out!");
            }
        }
    }
}
