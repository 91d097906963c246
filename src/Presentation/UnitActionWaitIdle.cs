namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;

    public class UnitActionWaitIdle : UnitAction
    {
        /// <summary>
        /// Creates one PawnActionWaitIdle per scoped pawn, numbered by a groupAction index that
        /// runs through attackers first and then defenders. Start and update hand over to the base
        /// pawn-action loop. The unit action ends when the base reports, through OnPawnActionsEnd,
        /// that all pawn actions are done.
        /// </summary>
        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            // Example: under Both, with 3 attacker and 2 defender pawns, attackers get 0 to 2 and
            // defenders 3 and 4.
            int groupAction = 0;
            if (actionScope == ActionScope.Attacker || actionScope == ActionScope.Both)
            {
                int count = base.AttackerBattleUnit.PresentationUnit.Pawns.Count;
                for (int i = 0; i < count; i++)
                {
                    base.CreatePawnAction<PawnActionWaitIdle>(base.AttackerBattleUnit.PresentationUnit.Pawns[i], actionScope, true, groupAction);
                    groupAction++;
                }
            }
            if (actionScope == ActionScope.Defender || actionScope == ActionScope.Both)
            {
                // For Defender or Both scope, DefenderBattleUnit must be set.
                int defenderCount = base.DefenderBattleUnit.PresentationUnit.Pawns.Count;
                for (int j = 0; j < defenderCount; j++)
                {
                    base.CreatePawnAction<PawnActionWaitIdle>(base.DefenderBattleUnit.PresentationUnit.Pawns[j], actionScope, true, groupAction);
                    groupAction++;
                }
            }
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            this.StartPawnActions();
        }

        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();
            this.UpdatePawnActions();
        }

        protected override void OnPawnActionsEnd()
        {
            // Base bookkeeping runs before the unit action ends.
            base.OnPawnActionsEnd();
            base.OnUnitActionEnd();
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
