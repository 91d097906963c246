/*
 * Waits until the attacker unit's WorldPosition equals the FromPosition of the fight sequence. It
 * checks at start and again on each update, and ends on the first match.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;
    using Cyrotor.Mercury;

    public class UnitActionWaitFightPosition : UnitAction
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
            // If the attacker is already in place, the action ends within the start call instead
            // of waiting for the first update.
            if (this.attackerUnit.WorldPosition == this.fromPosition)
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
