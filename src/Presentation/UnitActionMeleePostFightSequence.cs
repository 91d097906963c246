/*
 * Plays the aftermath of a melee exchange once every pending kill and fight has resolved.
 * CreateUnitAction records which side loses all its pawns and, for a surviving defender, where it
 * stood. StartUnitAction caches the attacker's shared fight data, and UpdateUnitAction polls that
 * data each tick. On the first tick it is settled, the action raises a UI synchronization point
 * and builds per-pawn return and wait actions for the survivors. The unit action ends when those
 * pawn actions finish, or straight away when there are none, and ending clears the
 * attacker/defender pair from the choreography controller's material pairing.
 */
using System;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
    public class UnitActionMeleePostFightSequence : UnitAction
    {
        private PresentationBattleUnit attackerBattleUnit;
        private PresentationBattleUnit defenderBattleUnit;
        private PresentationUnit attackerUnit;
        private PresentationUnit defenderUnit;

        /// <summary>
        /// Set once at creation; they decide which side gets pawn actions in OnReadyToStart.
        /// </summary>
        private bool attackerUnitDies;
        private bool defenderUnitDies;
        private PresentationUnitsFightData fightData;

        /// <summary>
        /// Left as WorldPosition.Invalid when the defender is wiped out; otherwise handed to
        /// returning attacker pawns as DefenderUnitPosition.
        /// </summary>
        private WorldPosition formerDefenderPosition;
        private SimulationEntityGUID battleGUID;
        /// <summary>
        /// Becomes true on the first tick the fight data is settled, so UpdateUnitAction raises the
        /// synchronization point and builds pawn actions only once.
        /// </summary>
        private bool hasStarted;

        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);

            battleGUID = fightSequence.Battle.BattleGuid;
            attackerBattleUnit = fightSequence.AttackerBattleUnit;
            defenderBattleUnit = fightSequence.DefenderBattleUnit;

            attackerUnit = fightSequence.AttackerBattleUnit.PresentationUnit;
            defenderUnit = fightSequence.DefenderBattleUnit.PresentationUnit;
            // A side dies when its pawns to kill reach or exceed its pawn count: with 5 pawns, 5
            // or 6 to kill means dead, while 4 leaves a survivor.
            attackerUnitDies = fightSequence.AttackerPawnsToKill >= attackerUnit.Pawns.Count;
            defenderUnitDies = fightSequence.DefenderPawnsToKill >= defenderUnit.Pawns.Count;

            formerDefenderPosition = WorldPosition.Invalid;
            if (!defenderUnitDies)
            {
                formerDefenderPosition = defenderUnit.WorldPosition;
            }
        }

        public override void StartUnitAction()
        {
            base.StartUnitAction();
            this.fightData = this.AttackerBattleUnit.FightData;
            // Same settled-state test as IsReadyToStart, so the synchronization point is also
            // raised at start when the fight has already resolved.
            if (this.fightData.AttackersToKillRemaining == 0 && this.fightData.DefendersToKillRemaining == 0 && this.fightData.FightsInProgress.Count == 0)
            {
                PresentationChoreographyController.OnUISynchronizationPointReached(this.fightData);
            }
        }

        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();

            // Until the fight is settled the action only polls; once started, each tick advances
            // the pawn actions created in OnReadyToStart.
            if (hasStarted)
            {
                UpdatePawnActions();
            }
            else if (IsReadyToStart())
            {
                hasStarted = true;
                PresentationChoreographyController.OnUISynchronizationPointReached(this.fightData);
                OnReadyToStart();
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

        protected override void OnPawnActionsEnd()
        {
            // Finishing the pawn actions ends the whole unit action, which also runs the material
            // clean-up in OnUnitActionEnd.
            base.OnPawnActionsEnd();
            this.OnUnitActionEnd();
        }

        protected override void OnUnitActionEnd()
        {
            base.OnUnitActionEnd();
            PresentationChoreographyController.CleanUpBattlingPairsForMaterials(attackerUnit, defenderUnit);
        }

        /// <summary>
        /// Settled means no attacker or defender kills are still pending and no individual fight is
        /// in progress.
        /// </summary>
        private bool IsReadyToStart()
        {
            return fightData.AttackersToKillRemaining == 0
            && fightData.DefendersToKillRemaining == 0
            && fightData.FightsInProgress.Count == 0;
        }

        private void OnReadyToStart()
        {
            // With both units destroyed there is no pawn left to return or wait, so the action
            // ends at once.
            if (attackerUnitDies && defenderUnitDies)
            {
                OnUnitActionEnd();
                return;
            }

            // Totals every pawn action created below; if it stays 0 the action ends without
            // starting pawn actions.
            int count = 0;
            int defenderPawnCount;
            if (!attackerUnitDies)
            {
                // Action for the attackerUnit living pawns : 
                PresentationUnit enemyToFace = attackerUnit.EnemyToFace as PresentationUnit;
                for (int i = 0, c = attackerUnit.Pawns.Count; i < c; i++)
                {
                    PresentationPawn presentationPawn = attackerUnit.Pawns[i];
                    // Only living pawns that are off their dummy slot are considered.
                    if (!presentationPawn.IsDead && !presentationPawn.IsOnDummy())
                    {
                        // Pawns already moving toward their own dummy position are skipped; idle
                        // pawns, or pawns heading anywhere else, are sent back and turned to face
                        // the enemy.
                        if (!presentationPawn.IsMoving() || presentationPawn.GetCurrentDestinationPoint(true) != presentationPawn.Dummy.Transform.position)
                        {
                            PawnActionReturnPostFight pawnActionReturnPostFight = this.CreatePawnAction<PawnActionReturnPostFight>(presentationPawn, ActionScope.Attacker, false);
                            pawnActionReturnPostFight.SetPawnActionParameters(new PawnActionReturnPostFightParameters { UnitToFace = enemyToFace, DefenderUnitPosition = formerDefenderPosition });
                            count++;
                        }
                    }
                }
            }
            if (!defenderUnitDies)
            {
                // A surviving defender has its formation-broken handler detached and
                // move-and-attack cleared before its pawns regroup.
                this.defenderUnit.OnFormationBroken -= new System.Action<PresentationUnit>(PresentationChoreographyController.OnDefenderFormationBroken);
                this.defenderUnit.IsMoveAndAttack = false;

                PresentationUnit defenderEnemyToFace;
                int j;
                if (!this.attackerUnitDies)
                {
                    //	Action for the attackerUnit living pawns : 
                    for (int i = 0, c = this.attackerUnit.Pawns.Count; i < c; i++)
                    {
                        this.CreatePawnAction<PawnActionWaitTurnEnd>(this.attackerUnit.Pawns[i], ActionScope.Attacker, true).SetPawnActionParameters(new PawnActionWaitTurnEndParameters(PawnRotationType.LookAt));
                        count++;
                    }
                }


                // Defender pawns face whatever GetEnemyToFace picks relative to the attacker;
                // unlike the attacker's pawns they get no defender position and are not filtered
                // by dummy slot or movement.
                defenderEnemyToFace = this.defenderUnit.GetEnemyToFace(this.attackerUnit, true);
                j = 0;
                defenderPawnCount = this.defenderUnit.Pawns.Count;
                while (j < defenderPawnCount)
                {
                    PresentationPawn presentationPawn = this.defenderUnit.Pawns[j];
                    if (!presentationPawn.IsDead)
                    {
                        PawnActionReturnPostFight pawnActionReturnPostFight = this.CreatePawnAction<PawnActionReturnPostFight>(presentationPawn, ActionScope.Defender, false);
                        pawnActionReturnPostFight.SetPawnActionParameters(new PawnActionReturnPostFightParameters { UnitToFace = defenderEnemyToFace });
                        count++;
                    }
                    j++;
                }
            }

            if (count > 0)
            {
                this.StartPawnActions();
                return;
            }

            this.OnUnitActionEnd();
        }
    }
}
