/*
 * Rotates the pawns of one side and waits until they stop turning. CreateUnitAction picks the unit
 * from the scope. StartUnitAction passes the Rotate from UnitActionRotatePawnsParameters to
 * DoRotatePawns. UpdateUnitAction ends the action once no pawn in that unit is turning.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor;

    public class UnitActionRotatePawns : UnitAction
    {
        private PresentationUnit activeUnit;
        private bool pawnsRotated;

        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            PresentationBattleUnit battleUnit = fightSequence.AttackerBattleUnit;
            PresentationBattleUnit defenderBattleUnit = fightSequence.DefenderBattleUnit;
            // Any scope other than Attacker, Both included, selects the defender's unit.
            this.activeUnit = (actionScope == ActionScope.Attacker) ? battleUnit.PresentationUnit : defenderBattleUnit.PresentationUnit;
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            // With parameters that are missing or of another type, the action ends at once and
            // nothing is rotated.
            if (base.Parameters == null)
            {
                base.OnUnitActionEnd();
            }
            else
            {
                UnitActionRotatePawnsParameters parameters = base.Parameters as UnitActionRotatePawnsParameters;
                if (parameters == null)
                {
                    base.OnUnitActionEnd();
                }
                else
                {
                    // The Rotate field of the parameters object is passed by reference, not copied
                    // into a local.
                    this.activeUnit.DoRotatePawns(ref parameters.Rotate, null);
                }
            }
        }

        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();
            if (this.ArePawnsRotated())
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

        private bool ArePawnsRotated()
        {
            // Returns false at the first turning pawn found. A unit with no pawns counts as
            // rotated, so the action ends on its next update.
            for (int i = this.activeUnit.Pawns.Count - 1; i >= 0; i--)
            {
                if (this.activeUnit.Pawns[i].IsTurning)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
