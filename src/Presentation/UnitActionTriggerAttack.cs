/*
 * Starts the attack state machine on every pawn of the scoped side or sides and ends when all of
 * them have reported completion. Each start adds one to countToCompletion, and each
 * Pawn_OnAttackCompleted callback subtracts one. hasStarted stops the action from ending while the
 * start loops are still running, so the final decision is made either after the loops or by the
 * last callback.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;

    public class UnitActionTriggerAttack : UnitAction
    {
        private bool hasStarted;
        private int countToCompletion;

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            if (base.actionScope == ActionScope.Attacker || base.actionScope == ActionScope.Both)
            {
                int count = base.AttackerBattleUnit.PresentationUnit.Pawns.Count;
                for (int i = 0; i < count; i++)
                {
                    // Counted before Start, so a completion that fires inside Start balances its
                    // own increment.
                    this.countToCompletion++;
                    base.AttackerBattleUnit.PresentationUnit.Pawns[i].AttackFSM.Start(1, false, false, true, null, new PawnActionComplete(this.Pawn_OnAttackCompleted), false);
                }
            }
            if (base.actionScope == ActionScope.Defender || base.actionScope == ActionScope.Both)
            {
                int defenderCount = base.DefenderBattleUnit.PresentationUnit.Pawns.Count;
                for (int j = 0; j < defenderCount; j++)
                {
                    this.countToCompletion++;
                    base.DefenderBattleUnit.PresentationUnit.Pawns[j].AttackFSM.Start(1, false, false, true, null, new PawnActionComplete(this.Pawn_OnAttackCompleted), false);
                }
            }
            // Example: 3 pawns that each complete inside Start take the count 1,0,1,0,1,0 with
            // hasStarted false, so the check below ends the action. No pawns also ends it here.
            this.hasStarted = true;
            if (this.countToCompletion == 0)
            {
                base.OnUnitActionEnd();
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

        private void Pawn_OnAttackCompleted(PresentationPawn pawn)
        {
            this.countToCompletion--;
            // Example: 2 pawns still running after the loops; the first callback leaves 1, the
            // second reaches 0 and ends the action.
            if (this.hasStarted && (this.countToCompletion == 0))
            {
                base.OnUnitActionEnd();
            }
        }
    }
}
