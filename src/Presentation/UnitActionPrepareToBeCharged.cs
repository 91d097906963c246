/*
 * Readies a defender that is about to receive a melee charge. CreateUnitAction asks the defender
 * unit whether it must teleport into its receiving pose. StartUnitAction then either teleports its
 * pawns to idle or tunes their animation speed to the charge, and turns the defender to face the
 * attacker's destination when it can retaliate. The action ends when that facing completes, or
 * immediately if the defender cannot retaliate.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class UnitActionPrepareToBeCharged : UnitAction
    {
        private PresentationBattleUnit attackerBattleUnit;
        private PresentationBattleUnit defenderBattleUnit;
        private PresentationUnit attackerUnit;
        private PresentationUnit defenderUnit;
        /// <summary>
        /// Decided once at creation by the defender unit, from the attacker and the battle.
        /// </summary>
        private bool teleport;

        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
            this.attackerBattleUnit = fightSequence.AttackerBattleUnit;
            this.defenderBattleUnit = fightSequence.DefenderBattleUnit;

            this.attackerUnit = this.attackerBattleUnit.PresentationUnit;
            this.defenderUnit = this.defenderBattleUnit.PresentationUnit;

            this.teleport = this.defenderUnit.DoesNeedTeleportToReceiveCharge(this.attackerUnit, this.battle);
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            // The attacker's current destination is used both as the facing target and for the
            // charge-reception animation speed.
            WorldPosition @group = this.attackerUnit.GetCurrentDestination();
            if (this.defenderBattleUnit.CanRetaliate)
            {
                FormationMoveBehaviour inMoveBehaviour = this.teleport ? FormationMoveBehaviour.Teleport : FormationMoveBehaviour.MoveToDummyFormation;
                this.defenderUnit.DoFaceEnemy(this.attackerUnit, @group, false, inMoveBehaviour, FaceEnemyBehaviourFlag.Rotate | FaceEnemyBehaviourFlag.IsGettingMeleeAttacked, new UnitActionComplete(this.OnFaceEnemyCompleted), 30f);
            }
            if (this.teleport)
            {
                this.defenderUnit.DoSetPawnAnimationMetaState(false, false, null);
                // The teleport blend lasts 0.5 when the attacker's path has exactly 2 steps and
                // 0.25 otherwise.
                float duration = (this.attackerUnit.CurrentMovementPath.StepCount == 2) ? 0.5f : 0.25f;
                int i = 0;
                int pawnCount = this.defenderUnit.Pawns.Count;
                while (i < pawnCount)
                {
                    this.defenderUnit.Pawns[i].TeleportToIdleAnimation(duration);
                    i++;
                }
            }
            else
            {
                this.defenderUnit.SetAnimationSpeedForChargeReception(this.attackerUnit, @group);
            }
            // Checked after the teleport or speed setup, so a defender that cannot retaliate still
            // gets its pose before the action ends.
            if (!this.defenderBattleUnit.CanRetaliate)
            {
                this.OnUnitActionEnd();
            }
        }

        protected override void OnTimedOut()
        {
            this.battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + base.ShortActionName + ") has timed out!");
            }
        }

        /// <summary>
        /// Completion of the face-enemy move ends the action.
        /// </summary>
        private void OnFaceEnemyCompleted(PresentationUnit unit)
        {
            this.OnUnitActionEnd();
        }
    }
}
