/*
 * Animates a melee clash between an attacking and a defending unit as a set of pawn-to-pawn duels.
 * For each duel it decides which pawn dies, if either, so that the per-side kill quotas from the
 * FightSequence are used up. It then queues a chain of pawn actions for that duel to play the
 * approach, the charge, the exchanges and what comes after. CreateUnitAction copies the quotas and
 * flags, and StartUnitAction snapshots both units' pawns, builds the first pairs and shares one
 * PresentationUnitsFightData with both battle units and the choreography controller. Each Running
 * update then retries pairing. UI synchronization points are counted up as actions are queued and
 * down as they fire, and the controller is told once none are left and no kills are pending.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Owns the PawnMeleeFightSequence objects it creates. Each new sequence's position in
    /// pawnMeleeFightSequences is the index passed to every CreatePawnAction call for that pair and
    /// to StartPawnActions.
    /// </summary>
    public class UnitActionMeleeFightSequence : UnitAction
    {
        /// <summary>
        /// Exchange count used when neither pawn of a pair is meant to die. The duel then runs 50
        /// rounds instead of a random count drawn from FightSequenceCountRange.
        /// </summary>
        public const int InfiniteSequenceCount = 50;

        /// <summary>
        /// Grows by one for each pair started in AddPawnMeleeFightSequence. A non-zero Count also
        /// makes DoSomeMeleePairings treat the defender as having active fights. OnUnitActionEnd
        /// clears it and sets it to null, so pairing must not run after the action ends.
        /// </summary>
        List<PawnMeleeFightSequence> pawnMeleeFightSequences = new List<PawnMeleeFightSequence>();

        /// <summary>
        /// Attacker pawns not yet committed to a duel. DoSomeMeleePairings removes a pawn from this
        /// list as soon as its pair's fight is created.
        /// </summary>
        private List<PresentationPawn> attackerAvailablePawns;
        /// <summary>
        /// Defender counterpart of attackerAvailablePawns. If it empties while the defender unit is
        /// idle, DoSomeMeleePairings refills it from the unit's whole Pawns list.
        /// </summary>
        private List<PresentationPawn> defenderAvailablePawns;
        /// <summary>
        /// Copy of the defender pool taken before the initial pairing call can change it. It is
        /// passed to OnFirstFightLineupCompleted and used in diagnostics.
        /// </summary>
        private List<PresentationPawn> initialDefenderAvailablePawns;
        /// <summary>
        /// Copied from the FightSequence and handed to fightData, whose AttackersToKillRemaining is
        /// then what pairing reads and decrements.
        /// </summary>
        private int attackerPawnsToKill;
        /// <summary>
        /// Copied from the FightSequence and handed to fightData, whose DefendersToKillRemaining is
        /// then what pairing reads and decrements.
        /// </summary>
        private int defenderPawnsToKill;
        /// <summary>
        /// Pawn count at start, used only to work out alive counts for the warning in
        /// UpdateFightSequences.
        /// </summary>
        private int attackerInitialPawnsCount;
        private int defenderInitialPawnsCount;
        /// <summary>
        /// The number of pair slots: the smaller of the two pawn counts. For example, 12 attackers
        /// against 8 defenders gives 8.
        /// </summary>
        private int maxActivePairCount;
        /// <summary>
        /// Pair slots filled by FillInitialMeleePawnPairing and refilled one slot at a time by
        /// FillPawnPair whenever a slot is not locked by the choreography.
        /// </summary>
        private List<PawnPair> pawnPairs;
        private List<PawnPair> fakePawnPairs;
        /// <summary>
        /// Copied from the FightSequence and passed into every PawnMeleeFightSequence this action
        /// creates.
        /// </summary>
        private bool isMoveAndAttack;
        private bool defenderDoesNotRetaliate;
        /// <summary>
        /// One object shared by both battle units and the controller, registered under the
        /// attacker's SimulationEntityGuid. The kill and alive counters in it are what decide each
        /// pair's fatalities.
        /// </summary>
        private PresentationUnitsFightData fightData;
        
        /// <summary>
        /// Only Creation, Running and End are assigned in this class. UpdateUnitAction accepts only
        /// Running and End and throws on any other value, so StartUnitAction must run before the
        /// first update.
        /// </summary>
        private enum PresentationChoreographyActionMeleeFightSequenceState
        {
            None,
            Creation,
            Start,
            Running,
            End = 5
        }
        
        /// <summary>
        /// Starts as None and becomes Creation, Running and then End as the lifecycle methods run.
        /// </summary>
        private PresentationChoreographyActionMeleeFightSequenceState localActionState = PresentationChoreographyActionMeleeFightSequenceState.None;
        /// <summary>
        /// Number of UI synchronization points still pending. It goes up each time an action is
        /// given a sync callback and down in OnPawnActionUISynchronizationPoint.
        /// </summary>
        private int remainingUISynchronizationPoint;


        /// <summary>
        /// Only stores the flags and quotas and marks the state as Creation. Pawns are not touched
        /// until StartUnitAction, so the units' pawn lists are read when the action actually
        /// starts.
        /// </summary>
        public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
        {
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);

            isMoveAndAttack = fightSequence.IsMoveAndAttack;
            defenderDoesNotRetaliate = fightSequence.DefenderDoesNotRetaliate;
            attackerPawnsToKill = fightSequence.AttackerPawnsToKill;
            defenderPawnsToKill = fightSequence.DefenderPawnsToKill;
            localActionState = PresentationChoreographyActionMeleeFightSequenceState.Creation;
        }

        /// <summary>
        /// Builds the initial pairing and the shared fight data, then runs the first pairing pass.
        /// The state becomes Running only after that pass has queued its pawn actions.
        /// </summary>
        public override void StartUnitAction()
        {
            base.StartUnitAction();

            // Counts are captured before any pairing or kill, so the warning in
            // UpdateFightSequences can derive alive counts as initial count minus kills already
            // assigned.
            attackerInitialPawnsCount = AttackerBattleUnit.PresentationUnit.Pawns.Count;
            defenderInitialPawnsCount = DefenderBattleUnit.PresentationUnit.Pawns.Count;

            // Create Pairing
            attackerAvailablePawns = new List<PresentationPawn>(AttackerBattleUnit.PresentationUnit.Pawns);
            // New lists are built, so removing paired pawns from the pools does not change the
            // units' own Pawns lists.
            defenderAvailablePawns = new List<PresentationPawn>(DefenderBattleUnit.PresentationUnit.Pawns);
            // Taken before FillInitialMeleePawnPairing receives the pools by ref, so it keeps the
            // full defender set even if that call changes them.
            initialDefenderAvailablePawns = new List<PresentationPawn>(defenderAvailablePawns);

            maxActivePairCount = Math.Min(attackerAvailablePawns.Count, defenderAvailablePawns.Count);
            
            // The pools are passed by ref, so this call may replace or trim them. fightData is
            // built afterwards from whatever they then hold.
            PresentationChoreographyController.FillInitialMeleePawnPairing(AttackerBattleUnit, DefenderBattleUnit, ref attackerAvailablePawns, ref defenderAvailablePawns, maxActivePairCount, out pawnPairs, out fakePawnPairs);

            fightData = new PresentationUnitsFightData(AttackerBattleUnit, DefenderBattleUnit, pawnPairs, attackerPawnsToKill,
                defenderPawnsToKill, attackerAvailablePawns, defenderAvailablePawns);

            // Registers the shared data with the controller under the attacker's guid.
            // ShouldChoreographyContinue and the sync callbacks later take this same object.
            PresentationChoreographyController.AddFightData(AttackerBattleUnit.SimulationEntityGuid, fightData);

            // Both battle units get the same instance, so a counter changed through one unit is
            // seen through the other.
            AttackerBattleUnit.FightData = fightData;
            DefenderBattleUnit.FightData = fightData;

            // The first pass uses the default needFirstFightInit = true. It is the only call that
            // can report OnFirstFightLineupCompleted, and only if every unlocked slot ends up
            // valid.
            DoSomeMeleePairings();

            localActionState = PresentationChoreographyActionMeleeFightSequenceState.Running;
        }

        /// <summary>
        /// While Running, each update first tries to start new duels and then advances the queued
        /// pawn actions. End does nothing, and any other state throws ArgumentOutOfRangeException.
        /// </summary>
        public override void UpdateUnitAction()
        {
            base.UpdateUnitAction();

            switch (localActionState)
            {
                case PresentationChoreographyActionMeleeFightSequenceState.Running:
                    UpdateFightSequences();
                    UpdatePawnActions();
                    break;
                case PresentationChoreographyActionMeleeFightSequenceState.End:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Tells the battle about the timeout. The error is logged only when
        /// EndActionOnFailSafeLifeTime is off, so a timeout counts as expected only when that
        /// fail-safe mode is on.
        /// </summary>
        protected override void OnTimedOut()
        {
            battle.OnTimeOut();

            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("UnitAction(" + ShortActionName + ") has timed out!");
            }
        }

        /// <summary>
        /// Finishing the current pawn actions ends the unit action only if the controller says the
        /// choreography should stop. Otherwise the state stays Running, and the next
        /// UpdateFightSequences can pair the remaining pawns.
        /// </summary>
        protected override void OnPawnActionsEnd()
        {
            base.OnPawnActionsEnd();

            if (false == PresentationChoreographyController.ShouldChoreographyContinue(fightData, AttackerBattleUnit.PresentationUnit, DefenderBattleUnit.PresentationUnit))
            {
                OnUnitActionEnd();
            }
        }

        /// <summary>
        /// Marks the action as End so updates become no-ops. It checks that every kill was handed
        /// out unless health ratios are in use, then drops the fight sequence list.
        /// </summary>
        protected override void OnUnitActionEnd()
        {
            base.OnUnitActionEnd();

            localActionState = PresentationChoreographyActionMeleeFightSequenceState.End;

            if (false == BattleDebug.UseHealthRatio)
            {

            // The remaining counters reach zero only if every planned death was assigned to some
            // pair. Any leftover is logged with the full counter state for both sides.
            if (fightData.AttackersToKillRemaining != 0 || fightData.DefendersToKillRemaining != 0)
            {
                Diagnostics.LogError("UnitActionMeleeFightSequence invalid end state: {0} vs {1}. " +
                                       "AttackerPawnsToKillInitial: {2}, DefenderPawnsToKillInitial: {3}, " +
                                       "AttackersToKillRemaining: {4}, DefendersToKillRemaining: {5}, " +
                                       "AttackersAliveCount: {6}, DefendersAliveCount: {7}, " +
                                       "AttackerAvailablePawns: {8}, DefenderAvailablePawns: {9}",
                    fightData.AttackerBattleUnit, fightData.DefenderBattleUnit,
                    fightData.AttackerPawnsToKillInitial, fightData.DefenderPawnsToKillInitial,
                    fightData.AttackersToKillRemaining, fightData.DefendersToKillRemaining,
                    fightData.AttackersAliveCount, fightData.DefendersAliveCount,
                    fightData.AttackerAvailablePawns.Count, fightData.DefenderAvailablePawns.Count);
            }

            }

            // The null check stops a repeated end call from dereferencing the list after it has
            // been set to null.
            if (null != pawnMeleeFightSequences)
            {
                pawnMeleeFightSequences.Clear();
                pawnMeleeFightSequences = null;
            }
        }

        /// <summary>
        /// Stops pairing as soon as the controller says the choreography is over. Otherwise it runs
        /// a further pairing pass that does not report first-lineup completion.
        /// </summary>
        private void UpdateFightSequences()
        {
            if (false == PresentationChoreographyController.ShouldChoreographyContinue(fightData, AttackerBattleUnit.PresentationUnit,
                DefenderBattleUnit.PresentationUnit))
            {
                return;
            }

            if (defenderAvailablePawns.Count >= 0)  // Should be > 0, but just in case, we force it to be >= 0 to avoid infinite blockage
            {
                // Passes false because lineup completion is reported only from the pass that
                // StartUnitAction runs.
                DoSomeMeleePairings(false);
            }
            else
            {
                // Just to detect desync between defender pawns available and defender pawn to kill.
                if (fightData.FightsInProgress.Count > 0)
                {
                    return;
                }

                Diagnostics.LogWarning("[PresentationChoreography] Choreography should continue but no defenderAvailablePawns and no FightsInProgress?!? " +
                                       "InitialDefenderAvailablePawns {5} AttackerPawnsToKill {0} (AttackerPawnsAlive {3}), DefenderPawnsToKill {1} (DefenderPawnsAlive {4}), DeadlyFightsInProgress {2}.",

                    fightData.AttackersToKillRemaining, fightData.DefendersToKillRemaining, fightData.DeadlyFightsInProgress.Count,
                    (attackerInitialPawnsCount - (fightData.AttackerPawnsToKillInitial - fightData.AttackersToKillRemaining)),
                    (defenderInitialPawnsCount - (fightData.DefenderPawnsToKillInitial - fightData.DefendersToKillRemaining)),
                    initialDefenderAvailablePawns.Count);

                if (initialDefenderAvailablePawns != null)
                {
                    foreach (PresentationPawn pawn in initialDefenderAvailablePawns)
                    {
                        if (pawn == null || pawn.IsDead || pawn.IsFighting)
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    Diagnostics.LogError("[PresentationChoreography] Invalid initialDefenderAvailablePawns!!!");
                }

                if (DefenderBattleUnit.PresentationUnit.Pawns != null)
                {
                    foreach (PresentationPawn pawn in DefenderBattleUnit.PresentationUnit.Pawns)
                    {
                        if (pawn == null || pawn.IsDead || pawn.IsFighting)
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    Diagnostics.LogError("[PresentationChoreography] No pawns in DefenderUnit!!!");
                }

                Diagnostics.LogWarning("[PresentationChoreography] ArePawnsFighting {0} FormationInProgress {1} IsFormationBroken {2} PawnsToReplace {3} DefenderPawns {4}",
                    DefenderBattleUnit.PresentationUnit.IsAnyPawnFighting(), DefenderBattleUnit.PresentationUnit.IsFormationBalanceInProgress,
                    DefenderBattleUnit.PresentationUnit.IsFormationBroken, DefenderBattleUnit.PresentationUnit.PawnsToReplaceCount,
                    DefenderBattleUnit.PresentationUnit.Pawns.Count);

                DoSomeMeleePairings(false);
            }
        }

        /// <summary>
        /// Walks every pair slot and refills each unlocked one through FillPawnPair. A valid pair
        /// whose two pawns are free then gets its fatalities decided from the shared quotas and a
        /// fight sequence started. activePairingsComplete stays true only if no unlocked slot is
        /// invalid after filling.
        /// </summary>
        private void DoSomeMeleePairings(bool needFirstFightInit = true)
        {
            // Recovery for an empty defender pool while the defender unit is neither rebalancing
            // its formation nor fighting. The whole Pawns list is appended back and an error is
            // logged.
            if (DefenderBattleUnit.PresentationUnit.Pawns != null && 
                defenderAvailablePawns.Count == 0 && 
                false == DefenderBattleUnit.PresentationUnit.IsFormationBalanceInProgress && 
                false == DefenderBattleUnit.PresentationUnit.IsAnyPawnFighting())
            {
                Diagnostics.LogError("[PresentationChoreography] No defender pawns available to fight. This should never happen!");
                defenderAvailablePawns.AddRange(DefenderBattleUnit.PresentationUnit.Pawns);
            }

            // Check if attacker and defender already have maxActivePairCount active pawnPairs.
            bool activePairingsComplete = true;

            // Falls through three checks in order: existing sequences, then any defender pawn
            // fighting, then any defender pawn moving. A later query runs only if the earlier ones
            // were false, and the result tells FillPawnPair whether the defender is already busy.
            bool defenderHasActiveFights = (pawnMeleeFightSequences.Count > 0);
            if (false == defenderHasActiveFights)
            {
                defenderHasActiveFights = DefenderBattleUnit.PresentationUnit.IsAnyPawnFighting();
            }
            if (false == defenderHasActiveFights)
            {
                defenderHasActiveFights = DefenderBattleUnit.PresentationUnit.IsAnyPawnMoving();
            }

            // The slot count is read once at entry. FillPawnPair also receives pawnPairs and the
            // slot index i, so it can take the other slots into account.
            for (int i = 0, imax = pawnPairs.Count; i < imax; i++)
            {
                PawnPair pawnPair = pawnPairs[i];
                // A slot locked by the choreography is skipped entirely and does not make
                // activePairingsComplete false.
                if (pawnPair.IsLockedByChoreography == false)
                {
                    PresentationChoreographyController.FillPawnPair(ref pawnPair, pawnPairs,
                        AttackerBattleUnit, attackerAvailablePawns,
                        DefenderBattleUnit, defenderAvailablePawns,
                        i, maxActivePairCount, defenderHasActiveFights);

                    PresentationPawn attackerPawn = pawnPair.AttackerPawn;
                    PresentationPawn defenderPawn = pawnPair.DefenderPawn;

                    // An invalid pair makes the lineup incomplete and is tried again on the next
                    // pass. A valid pair starts a fight only if neither pawn is already in a melee
                    // sequence and neither is locked. A valid pair already fighting is left as it
                    // is.
                    if (pawnPair.IsValid() == false)
                    {
                        activePairingsComplete = false;
                    }
                    else if (attackerPawn.CurrentFightSequence != FightType.Melee && defenderPawn.CurrentFightSequence != FightType.Melee &&  
                        attackerPawn.IsLockedByChoreography == false && defenderPawn.IsLockedByChoreography == false)
                    {
                        // Remove pawns from waiting list BEFORE DEFENDER OR/AND ATTACKER DIES
                        attackerAvailablePawns.Remove(attackerPawn);
                        // The defender is removed from the pool as well, so FillPawnPair cannot
                        // give it to a later slot in this same loop.
                        defenderAvailablePawns.Remove(defenderPawn);

                        // Detect who dies
                        int attackersKilledToDo = fightData.AttackersToKillRemaining;
                        // These are the quotas before this pair is counted. The decrements at the
                        // end of this block make the next slot in the loop see the reduced values.
                        int defendersKilledToDo = fightData.DefendersToKillRemaining;

                        bool attackerFirstKillQuotaBasedChoice;
                        // The side with the larger remaining quota gets the first kill. On a tie,
                        // Random.Next(0, 2) on the attacker unit's generator picks either side
                        // with equal chance.
                        if (attackersKilledToDo != defendersKilledToDo)
                        {
                            attackerFirstKillQuotaBasedChoice = attackersKilledToDo > defendersKilledToDo;
                        }
                        else
                        {
                            attackerFirstKillQuotaBasedChoice = AttackerBattleUnit.PresentationUnit.Random.Next(0, 2) == 0;
                        }

                        // A side is the last survivor when it has exactly one pawn alive and the
                        // opposing quota still needs kills. The other side is then forced to kill
                        // it, whatever the quota choice was.
                        bool attackerIsLastSurvivor = fightData.AttackersAliveCount == 1 && defendersKilledToDo > 0;
                        bool defenderIsLastSurvivor = fightData.DefendersAliveCount == 1 && attackersKilledToDo > 0;

                        // Worked example with neither side on its last pawn. With 2 and 1
                        // remaining, the choice is attacker-first, so attackerKillsDefender is
                        // true (2 > 0 and choice true) and defenderKillsAttacker is false (1 > 0
                        // but neither !choice nor 2 == 0 holds). With both at 0, neither is true,
                        // and the duel becomes an infinite sequence.
                        bool attackerKillsDefender = defenderIsLastSurvivor || (!attackerIsLastSurvivor && attackersKilledToDo > 0 &&
                                                                     (attackerFirstKillQuotaBasedChoice || defendersKilledToDo == 0));
                        bool defenderKillsAttacker = attackerIsLastSurvivor || (!defenderIsLastSurvivor && defendersKilledToDo > 0 &&
                                                                     (!attackerFirstKillQuotaBasedChoice ||
                                                                      attackersKilledToDo == 0));

                        // The fight sequence takes the pair and both fatality decisions.
                        // AddPawnMeleeFightSequence later reads these decisions as AttackerDies
                        // and DefenderDies to choose the actions it queues.
                        PawnMeleeFightSequence fightSequence =
                            new PawnMeleeFightSequence(pawnPair, attackerKillsDefender, defenderKillsAttacker,
                                isMoveAndAttack, defenderDoesNotRetaliate, fightData);

                        // Fatal bits are ORed into the pair's existing flags. A non-fatal pair has
                        // its flags reset to None, so bits from an earlier duel in this slot do
                        // not carry over.
                        if (attackerKillsDefender || defenderKillsAttacker)
                        {
                            pawnPair.FatalitiesFlag |= attackerKillsDefender ? PawnPair.PawnPairFatalityFlag.Defender : PawnPair.PawnPairFatalityFlag.None;
                            pawnPair.FatalitiesFlag |= defenderKillsAttacker ? PawnPair.PawnPairFatalityFlag.Attacker : PawnPair.PawnPairFatalityFlag.None;
                        }
                        else
                        {
                            // Reset FatalitiesFlag for non Fatal Pair.
                            pawnPair.FatalitiesFlag = PawnPair.PawnPairFatalityFlag.None;
                        }

                        // If this is a fake pair, compute a fast assault trajectory for the attacker
                        if (pawnPair.IsFakePair)
                        {
                            // The fake flag is cleared first, so this slot is treated as a normal
                            // pair from now on. The trajectory is asked for with its fast flag set
                            // to true.
                            pawnPair.IsFakePair = false;

                            AttackTrajectoryInfo attackTrajectory =
                                PresentationChoreographyController.ComputeAttackTrajectory(pawnPair, ref fightData, true);

                            // With no path there is nothing to smooth or cut, and the sequence
                            // still gets the null path.
                            if (attackTrajectory.AttackPath != null)
                            {
                                // The path is smoothed first and then cut at fight distance from
                                // the defender's flattened position. The attacker therefore stops
                                // at striking range instead of on top of the defender.
                                attackerPawn.SmoothCurve(attackTrajectory.AttackPath, false);

                                // Compute finishing path
                                float fightDistance = PresentationChoreographyController.GetFightDistance(attackerPawn, defenderPawn, true, false);
                                Vector3 defenderPosition = PawnHelper.Flatten(defenderPawn.Transform.position);
                                PresentationChoreographyController.CutPathUntilDistanceTo(defenderPosition, fightDistance, ref attackTrajectory.AttackPath);
                            }

                            fightSequence.AttackerPath = attackTrajectory.AttackPath;
                            fightSequence.TrajectoryType = attackTrajectory.Type;
                            // FastReadiness makes AddPawnMeleeFightSequence overwrite the
                            // attacker's path and switch it to Assault movement instead of
                            // appending the path. It also routes the defender into the attack-idle
                            // setup.
                            fightSequence.FastReadiness = true;     // activate fast assault on fake pair fight

                            // The attacker's leftover pawn actions are cleared because its path
                            // was just replaced.
                            ClearLeftoverPawnActions(attackerPawn);
                        }
                        else
                        {
                            // A normal pair takes its trajectory unchanged. The path is not
                            // smoothed or cut here, and any cutting happens in
                            // AddPawnMeleeFightSequence when no charge is triggered.
                            AttackTrajectoryInfo attackTrajectory =
                                PresentationChoreographyController.ComputeAttackTrajectory(pawnPair, ref fightData, false);

                            fightSequence.AttackerPath = attackTrajectory.AttackPath;
                            fightSequence.TrajectoryType = attackTrajectory.Type;
                        }

                        if (PresentationChoreographyAction.VerboseLog)
                        {
                            Diagnostics.Log(
                                "[PresentationChoreography] New Pair : {0}. {1} {2} {3} {4} {5} {6} {7} {8}",
                                pawnPair,
                                attackersKilledToDo, defendersKilledToDo, fightData.AttackersAliveCount, fightData.DefendersAliveCount,
                                attackerIsLastSurvivor, defenderIsLastSurvivor,
                                attackerKillsDefender, defenderKillsAttacker);
                        }

                        // Queues and starts every pawn action for this duel. The sequence's index
                        // in pawnMeleeFightSequences becomes the key for all those actions.
                        AddPawnMeleeFightSequence(ref fightSequence);

                        // Update data here instead of when computing next pair to avoid second allocations of killed pawns related arrays
                        if (attackerKillsDefender)
                        {
                            // The counters change when the fate is decided, not when the pawn
                            // actually dies. For example, with one attacker kill left, the first
                            // pair takes it and a later slot in the same loop sees 0, so it gets
                            // no attacker kill unless the last-survivor rule forces one.
                            fightData.AttackersToKillRemaining--;
                            fightData.AttackersAliveCount--;
                        }
                        if (defenderKillsAttacker)
                        {
                            fightData.DefendersToKillRemaining--;
                            fightData.DefendersAliveCount--;
                        }
                    }
                }
            }

            // First-lineup completion is reported only from the initial pass, and only when every
            // unlocked slot held a valid pair.
            if (activePairingsComplete && needFirstFightInit)
            {
                PresentationChoreographyController.OnFirstFightLineupCompleted(AttackerBattleUnit.PresentationUnit, DefenderBattleUnit.PresentationUnit, 
                    attackerAvailablePawns, initialDefenderAvailablePawns, pawnPairs, false, ref fightData);
            }
        }

        /// <summary>
        /// Turns one decided duel into an ordered pawn action chain. It derives charge and
        /// soft-death flags from the fatalities and pawn state, sets up the defender's pose and the
        /// attacker's path, then queues the charge or approach actions, the melee exchanges, the
        /// post-fight actions and an optional return. StartPawnActions then runs the chain.
        /// </summary>
        private void AddPawnMeleeFightSequence(ref PawnMeleeFightSequence fightSequence)
        {
            pawnMeleeFightSequences.Add(fightSequence);
            // The position of the sequence just added is the index that groups every pawn action
            // below and is passed to StartPawnActions.
            int fightSequencesIndex = pawnMeleeFightSequences.IndexOf(fightSequence);

            PresentationPawn attackerPawn = fightSequence.Pair.AttackerPawn;
            PresentationPawn defenderPawn = fightSequence.Pair.DefenderPawn;

            // The attacker pawn's own generator is used to draw the number of exchanges.
            System.Random rng = attackerPawn.Random;

            // Most important booleans
            bool attackerWasChargingBefore = attackerPawn.IsCharging;
            // True only when the attacker alone dies, the defender is ranged and the pair is not a
            // pre-fight pair. In that case no new path is appended.
            bool attackerWasAlreadyMoving = fightSequence.AttackerDies && !fightSequence.DefenderDies && defenderPawn.IsRangedPawn &&
                                    !fightSequence.Pair.IsPreFightPair;
            // A new charge path is appended only when attackerWasAlreadyMoving is false and the
            // sequence says its path can be appended.
            bool startNewAttackerCharge = !attackerWasAlreadyMoving && fightSequence.CanAppendAttackPath();
            // Decided by the controller from both pawns and whether the attacker dies. Together
            // with an existing charge, it decides triggerCharge.
            bool canStartNewAttackerCharge = PresentationChoreographyController.CanStartNewAttackerCharge(attackerPawn, defenderPawn, fightSequence.AttackerDies, true);

            bool defenderIsArcher = defenderPawn.IsRangedPawn;

            // The roles are recorded after this call, so the timeline gets the values as they
            // stand after it.
            PresentationChoreographyController.InitPlayPawnFightSequence(ref fightSequence);

            if (PresentationPawn.RecordPawnAnimationTimeline)
            {
                attackerPawn.RecordAnimationEvent(AnimationEventType.SetChoreographyRole,
                    attackerPawn.ChoreographyRole);
                defenderPawn.RecordAnimationEvent(AnimationEventType.SetChoreographyRole,
                    defenderPawn.ChoreographyRole);
            }
            
            // A duel with no deaths runs InfiniteSequenceCount exchanges. Otherwise the count is
            // drawn with Random.Next on FightSequenceCountRange, which gives a value from 0 up to
            // that bound minus one.
            bool infiniteSequence = !fightSequence.AttackerDies && !fightSequence.DefenderDies;
            bool triggerCharge = attackerWasChargingBefore || canStartNewAttackerCharge;
            
            // With a drawn count of 0, a charge still decrements it, and the later Mathf.Max
            // brings the melee count back to at least 1.
            int sequenceCount = infiniteSequence ? InfiniteSequenceCount
                        : rng.Next(PresentationChoreographyController.FightSequenceCountRange);

            // A soft-charge death means exactly one side dies and the duel has a single exchange,
            // so that one exchange is the charge itself. The two flags can never both be true.
            bool defenderDiesAfterSoftCharge = fightSequence.DefenderDies && !fightSequence.AttackerDies && sequenceCount == 1;
            bool attackerDiesAfterSoftCharge = fightSequence.AttackerDies && !fightSequence.DefenderDies && sequenceCount == 1;

            // Asks the defender's unit whether it must snap to its pose rather than blend into it.
            // The result picks teleport versus animated setup below.
            bool doTeleport = defenderPawn.PresentationUnit.DoesNeedTeleportToReceiveCharge(attackerPawn.PresentationUnit,
                this.battle);
            
            // Melee exchanges follow unless a charge ends the pair with a soft-charge death. The
            // soft-charge death branches below turn it off again.
            bool attackAfterCharge = !triggerCharge || (!attackerDiesAfterSoftCharge && !defenderDiesAfterSoftCharge);

            // Given that the two soft-death flags exclude each other, this is false only when the
            // attacker dies on a soft charge without any charge being triggered. In every other
            // case the actions wait for the attacker's movement.
            bool waitForAttackerMove = (triggerCharge || !attackerDiesAfterSoftCharge) 
                                       || defenderDiesAfterSoftCharge;

            // True exactly when one of the two soft-charge deaths applies. The wait actions then
            // do not wait for the movement to blend back to idle.
            bool dontWaitForMoveToIdle = attackerDiesAfterSoftCharge && !defenderDiesAfterSoftCharge || 
                                         defenderDiesAfterSoftCharge && !attackerDiesAfterSoftCharge;
        
            
            if (PresentationChoreographyAction.VerboseLog)
            {
                Diagnostics.Log(String.Format(
                    "[PresentationChoreography] AddPawnMeleeFightSequence: attackerWasChargingBefore = {0}, attackerWasAlreadyMoving = {1}, startNewAttackerCharge = {2}, infiniteSequence = {3}, ",
                    attackerWasChargingBefore, startNewAttackerCharge, canStartNewAttackerCharge, infiniteSequence) +
                                String.Format(
                                    "triggerCharge = {0}, attackerDies = {1}, defenderDies = {2}, doTeleport = {3}, attackAfterCharge = {4}, waitForAttackerMove = {5}, dontWaitForMoveToIdle = {6}",
                                    triggerCharge, attackerDiesAfterSoftCharge, defenderDiesAfterSoftCharge, doTeleport, attackAfterCharge,
                                    waitForAttackerMove, dontWaitForMoveToIdle));
            }

            // SETUP PARAMS (Blocking actions)

            if ((attackerDiesAfterSoftCharge && triggerCharge) || fightSequence.FastReadiness)
            {
                // The defender turns to face the attacker unless it is set to avoid static facing
                // rotation.
                if (!defenderPawn.AvoidPawnFacingStaticRotation)
                {
                    defenderPawn.SetPawnToLook(attackerPawn, PresentationChoreographyController.LookAtPawnDeltaAngle);
                }

                // Set the attack idle animation to defenderPawn
                if (false == defenderPawn.CanRLUDS() && (defenderPawn.AnimationCapabilitiesAllFighters & PawnAnimationCapability.RandomAttackIdle) != 0)
                {
                    // When teleporting, the defender jumps to attack idle at time 0. Otherwise its
                    // attack state machine is started normally.
                    if (doTeleport)
                    {
                        defenderPawn.AttackFSM.TeleportToAttackIdle(0f);
                    }
                    else
                    {
                        defenderPawn.AttackFSM.Start(0, true, false, false);
                    }
                }
            }
            else if (!attackerDiesAfterSoftCharge && defenderPawn.CanUseProtectFrontAnimation())
            {
                // When teleporting, the protect choice is set and the protect-front state is
                // played at once. Without teleport, the defender raises its guard only as the
                // enemy comes near.
                if (doTeleport)
                {
                    defenderPawn.SetAnimationInt(AnimationVariableNames.ChoiceProtect, 2, defenderPawn.SubPawns,
                        defenderPawn.SubPawnCount, PawnAnimationCapability.Fallback_ProtectFront);

                    // No need to check if CanDefenderPawnReceiveCharge to teleport the animation
                    defenderPawn.PlayAnimationState(AnimationVariableNames.ProtectFrontState, 0f, PawnAnimationCapability.Fallback_ProtectFront, false);
                }
                else
                {
                    defenderPawn.DoProtectWhenEnemyIsNear(attackerPawn, AttackerBattleUnit);
                }
            }
            else if (doTeleport)
            {
                // Without a protect pose, a teleport only resets the animation sub-state and snaps
                // the defender to idle.
                defenderPawn.SetAnimationSubState(true, false);

                // No need to check if CanDefenderPawnReceiveCharge to teleport the animation
                defenderPawn.TeleportToIdleAnimation(0f);
            }

            // Fast pairs replace the attacker's whole path and queue a non-blocking switch to
            // Assault movement. Other pairs append the path toward the defender's transform.
            if (startNewAttackerCharge)
            {
                if (fightSequence.FastReadiness)
                {
                    attackerPawn.OverwritePath(fightSequence.AttackerPath);

                    PawnActionSetMovementType movementType =
                        CreatePawnAction<PawnActionSetMovementType>(attackerPawn, ActionScope.Attacker, false, fightSequencesIndex);
                    
                    movementType.SetPawnActionParameters(new PawnActionSetMovementTypeParameters(UnitMovementType.Assault));
                }
                else
                {
                    attackerPawn.AppendPath(fightSequence.AttackerPath, defenderPawn.Transform);
                }
            }

            // SETUP BLENDING ACTIONS, which wait for blocking actions
            ActionScope blendingActionScope =
                waitForAttackerMove ? ActionScope.Both : ActionScope.Attacker;

            // The pair-ready wait covers both pawns when the attacker's movement is awaited, and
            // only the attacker otherwise.
            PawnActionWaitPairReady waitPairReady =
                CreatePawnAction<PawnActionWaitPairReady>(attackerPawn, blendingActionScope, true, fightSequencesIndex);
            
            waitPairReady.SetPawnActionParameters(
                new PawnActionWaitPairReadyParameters(ref fightSequence, true, triggerCharge, dontWaitForMoveToIdle, true)
            );

            // Applies only when the attacker's movement is not awaited, the defender is melee and
            // the attacker is still moving. The action then blocks until the attacker is close
            // enough.
            if (!waitForAttackerMove && !defenderIsArcher && attackerPawn.IsMoving())
            {
                float fightDistance = PresentationChoreographyController.GetFightDistance(defenderPawn, attackerPawn, false,
                    startNewAttackerCharge || canStartNewAttackerCharge) + 1f;
                
                // The threshold is the fight distance plus 1, but never less than the distance
                // from the attacker's destination to the defender. For example, a fight distance
                // of 2 becomes 3, and with 5 remaining the wait uses 5.
                float remainingDistance = Vector3.Distance(attackerPawn.GetCurrentDestinationPoint(false),
                    PawnHelper.Flatten(defenderPawn.Transform.position));
                
                // If there is not enough distance remaining, wait at least for the remaining distance
                fightDistance = Mathf.Max(fightDistance, remainingDistance);

                PawnActionWaitDistance waitPositionReached = CreatePawnAction<PawnActionWaitDistance>(attackerPawn, ActionScope.Both, true, fightSequencesIndex);
                waitPositionReached.SetPawnActionParameters(
                    new PawnActionWaitDistanceParameters(attackerPawn.Transform, defenderPawn.Transform, fightDistance, true)
                );
            }


            // Charge branch: queues the approach, the defender's reaction, the blend into the
            // charge and the charge itself. Each fatal soft-charge case then ends here with a wait
            // for death.
            if (triggerCharge)
            {
                // Without a newly appended path, the move-attack action drives the approach. With
                // one, the pawn is only flagged as charging, because its path is already set.
                if (!startNewAttackerCharge)
                {
                    PawnActionMoveAttack moveAttack = CreatePawnAction<PawnActionMoveAttack>(attackerPawn, ActionScope.Attacker, false, fightSequencesIndex);
                    moveAttack.SetPawnActionParameters(
                        new PawnActionMoveAttackParameters(ref fightSequence, attackerWasChargingBefore, canStartNewAttackerCharge));
                }
                else
                {
                    attackerPawn.IsCharging = true;
                }

                // The defender looks at the attacker's destination point. It does not wait for the
                // turn animation when the attacker is already inside fight distance, and waits one
                // rotation cycle otherwise.
                if (!fightSequence.DefenderDoesNotRetaliate && !defenderPawn.AvoidPawnFacingStaticRotation)
                {
                    PawnActionLookAt lookAtPawn =
                        CreatePawnAction<PawnActionLookAt>(defenderPawn, ActionScope.Defender, false, fightSequencesIndex);
                    
                    float pawnsDistance = Vector3.Distance(attackerPawn.Transform.position, defenderPawn.Transform.position);
                    float thresholdDistance = PresentationChoreographyController.GetFightDistance(attackerPawn, defenderPawn, true, false);
                    RotationAnimationPolicy policy = pawnsDistance < thresholdDistance ? 
                        RotationAnimationPolicy.DontWait : RotationAnimationPolicy.WaitForOneCycle;

                    lookAtPawn.SetPawnActionParameters(
                        new PawnActionLookAtParameters(attackerPawn.GetCurrentDestinationPoint(true), false, false,
                            false, 1f, policy, false)
                    );
                }

                // The attacker blends into its charge using the controller's shared distance and
                // duration.
                PawnActionBlendToCharge blendToCharge = CreatePawnAction<PawnActionBlendToCharge>(attackerPawn, ActionScope.Attacker, false, fightSequencesIndex);
                blendToCharge.SetPawnActionParameters(
                    new PawnActionBlendToChargeParameters(ref fightSequence, PresentationChoreographyController.ChargeBlendDistance, PresentationChoreographyController.ChargeBlendDuration)
                );

                // Attacker dies on the charge. Against a melee defender, the attacker's movement
                // is timed against the defender's attack-to-death animation. Against a ranged
                // defender, a projectile kills the attacker before contact.
                if (attackerDiesAfterSoftCharge)
                {
                    if (false == defenderIsArcher)
                    {
                        // The wait scales the attacker's animation speed to that duration, and the
                        // PawnDeath subscription below restores the multiplier once the attacker
                        // dies.
                        float existingAttackToDeathDuration = PresentationChoreographyController.GetAttackToDeathAnimationDuration(defenderPawn, true);
                        PawnActionWaitMovementDurationRemaining waitMoveRemainingTime = CreatePawnAction<PawnActionWaitMovementDurationRemaining>(attackerPawn, ActionScope.Attacker, true, fightSequencesIndex);
                        waitMoveRemainingTime.SetPawnActionParameters(
                            new PawnActionWaitMovementDurationRemainingParameters(existingAttackToDeathDuration, defenderPawn));
                        // When the pawn is dead, reset the action to normal
                        attackerPawn.PawnDeath += waitMoveRemainingTime.RestoreAnimationSpeedMultiplier;
                    }
                    else
                    {
                        // The attacker waits until 2 movement tiles remain. The defender then
                        // casts, the projectile is awaited as a UI sync point and the attacker is
                        // killed.
                        PawnActionWaitRemainingMovementTile rangedCharge =
                            CreatePawnAction<PawnActionWaitRemainingMovementTile>(attackerPawn, ActionScope.Attacker, true, fightSequencesIndex);

                        rangedCharge.SetPawnActionParameters(
                            new PawnActionWaitRemainingMovementTileParameters(2));

                        PawnActionRangedStartAttack rangedCast = CreatePawnAction<PawnActionRangedStartAttack>(defenderPawn, ActionScope.Defender, false, fightSequencesIndex);
                        rangedCast.SetPawnActionParameters(new PawnActionRangedStartAttackParameters(defenderPawn, attackerPawn, false, true, true, false));

                        PawnActionWaitProjectile waitProjectileFx = CreatePawnAction<PawnActionWaitProjectile>(defenderPawn, ActionScope.Both, true, fightSequencesIndex);
                        waitProjectileFx.SetPawnActionParameters(
                            new PawnActionWaitProjectileParameters(true, rangedCast, 0));
                        // The projectile wait reports through UponCompletion rather than
                        // UISynchronizationPointReached, but it still counts toward
                        // remainingUISynchronizationPoint.
                        waitProjectileFx.UponCompletion = OnPawnActionUISynchronizationPoint;
                        remainingUISynchronizationPoint++;

                        PawnActionKillPawn killAfter2HitRanged = CreatePawnAction<PawnActionKillPawn>(attackerPawn, ActionScope.Attacker, false, fightSequencesIndex);
                        PawnActionKillPawnParameters killParams;
                        // Three kill setups are chosen in order: the defender can only multi-kill
                        // with ranged attacks, the situation calls for a multi-kill past
                        // MultiKillSituationalThreshold, or a single kill.
                        if (PresentationChoreographyController.CanPawnOnlyMultiKillRanged(defenderPawn))
                        {
                            killParams = new PawnActionKillPawnParameters(defenderPawn, true, true, true, 0, -1);
                        }
                        else if (PresentationChoreographyController.ShouldPawnContextualyMultiKillRanged(false, fightData))
                        {
                            killParams = new PawnActionKillPawnParameters(defenderPawn, true, true, false,
                                PresentationChoreographyController.MultiKillSituationalThreshold, -1);
                        }
                        else
                        {
                            killParams = new PawnActionKillPawnParameters(defenderPawn, true, false, -1);
                        }

                        killAfter2HitRanged.SetPawnActionParameters(killParams);
                    }
                }
                else
                {
                    PawnActionWaitChargeInRange pawnActionWaitChargeInRange = CreatePawnAction<PawnActionWaitChargeInRange>(attackerPawn, ActionScope.Attacker, true, fightSequencesIndex);
                    
                    pawnActionWaitChargeInRange.SetPawnActionParameters(new PawnActionWaitChargeInRangeParameters(defenderPawn));
                }

                // The charge is triggered in every case except an attacker dying to a ranged
                // defender, where the projectile kill replaces it.
                if (!attackerDiesAfterSoftCharge || !defenderIsArcher)
                {
                    PawnActionTriggerCharge pawnActionCharge = CreatePawnAction<PawnActionTriggerCharge>(attackerPawn, ActionScope.Attacker, false, fightSequencesIndex);
                    
                    pawnActionCharge.SetPawnActionParameters(
                        new PawnActionTriggerChargeParameters(defenderPawn, attackerDiesAfterSoftCharge, defenderDiesAfterSoftCharge));

                    // When no melee exchange follows, the charge carries the UI sync point that
                    // MeleeStartFight would otherwise carry.
                    if (!attackAfterCharge)
                    {
                        pawnActionCharge.UISynchronizationPointReached = OnPawnActionUISynchronizationPoint;
                        remainingUISynchronizationPoint++;
                    }
                }

                // Defender's pawn needs to stop rotation
                CreatePawnAction<PawnActionStopRotation>(defenderPawn, ActionScope.Defender, false, fightSequencesIndex);
                
                // The charge counts as one exchange. For example, 3 drawn becomes 2 melee
                // exchanges.
                sequenceCount--;

                // On a soft-charge death the chain blocks until the dying pawn is dead, and the
                // melee exchange is dropped.
                if (defenderDiesAfterSoftCharge)
                {
                    CreatePawnAction<PawnActionWaitDeath>(defenderPawn, ActionScope.Defender, true, fightSequencesIndex);
                    attackAfterCharge = false;
                }
                else if (attackerDiesAfterSoftCharge)
                {
                    CreatePawnAction<PawnActionWaitDeath>(attackerPawn, ActionScope.Attacker, true, fightSequencesIndex);
                    attackAfterCharge = false;
                }
                else
                {
                    // Waits for a hit reaction only when the defender has every ReactionsHit
                    // capability bit, then clears its protection pose.
                    if ((defenderPawn.AnimationCapabilitiesAny & PawnAnimationCapability.ReactionsHit) == PawnAnimationCapability.ReactionsHit)
                    {
                        PawnActionWaitStateWithTag waitHit =
                            CreatePawnAction<PawnActionWaitStateWithTag>(defenderPawn, ActionScope.Defender, true, fightSequencesIndex);
                        
                        waitHit.SetPawnActionParameters(new PawnActionWaitStateWithTagParameters(
                            AnimationVariableNames.TagHit, defenderPawn.FighterSubPawns,
                            defenderPawn.FighterSubPawnsCount,
                            PawnAnimationCapability.ReactionsHit,
                            TagMatchType.CurrentState, false, true, false));
                    }

                    PawnActionSetProtectionAnimation setProtection =
                        CreatePawnAction<PawnActionSetProtectionAnimation>(defenderPawn, ActionScope.Defender, false, fightSequencesIndex);
                    setProtection.SetPawnActionParameters(new PawnActionSetProtectionAnimationParameters(
                        ProtectAnimationType.None, default(AnimationMetaState), false, false));
                }
            }
            else
            {
                // No charge: the attacker walks in along a path cut to fight distance if it is
                // farther away. If it is already close, moving or has no path, its movement lock
                // is released instead.
                if (!startNewAttackerCharge)
                {
                    float pawnsDistance = Vector3.Distance(attackerPawn.Transform.position, defenderPawn.Transform.position);
                    float fightDistance = PresentationChoreographyController.GetFightDistance(attackerPawn, defenderPawn, false, true);

                    if (!attackerWasAlreadyMoving && pawnsDistance > fightDistance && fightSequence.AttackerPath != null)
                    {
                        PresentationChoreographyController.CutPathUntilDistanceTo(defenderPawn.Transform.position, fightDistance, ref fightSequence.AttackerPath);

                        PawnActionMoveAttack moveAttack = CreatePawnAction<PawnActionMoveAttack>(attackerPawn, ActionScope.Attacker, true, fightSequencesIndex);
                        moveAttack.SetPawnActionParameters(
                            new PawnActionMoveAttackParameters(ref fightSequence, attackerWasChargingBefore, canStartNewAttackerCharge));
                    }
                    else
                    {
                        attackerPawn.SetMovementLockStatus(PresentationPawn.MovementLockType.None);
                    }
                }

                // The defender stops rotating in both branches before any melee exchange.
                CreatePawnAction<PawnActionStopRotation>(defenderPawn, ActionScope.Defender, false, fightSequencesIndex);
            }

            // Melee exchange: waits for movement and the defender's turn, then starts the fight
            // with the remaining count and registers another UI sync point.
            if (attackAfterCharge)
            {
                bool attackerDiesAgainstArcher = attackerDiesAfterSoftCharge && defenderIsArcher;

                // The attacker's move end is awaited unless it is dying to a ranged defender. That
                // case cannot wait on a movement that the projectile cuts short.
                if (waitForAttackerMove && !attackerDiesAgainstArcher)
                {
                    PawnActionWaitMoveEnd waitMoveEnd = CreatePawnAction<PawnActionWaitMoveEnd>(attackerPawn, ActionScope.Attacker, true, fightSequencesIndex);
                    
                    waitMoveEnd.SetPawnActionParameters(
                        new PawnActionWaitMoveEndParameters(dontWaitForMoveToIdle));
                }

                // The defender must finish its look-at turn before blows are exchanged.
                PawnActionWaitTurnEnd waitTurnEnd = CreatePawnAction<PawnActionWaitTurnEnd>(defenderPawn, ActionScope.Defender, true, fightSequencesIndex);
                
                waitTurnEnd.SetPawnActionParameters(new PawnActionWaitTurnEndParameters(PawnRotationType.LookAt));

                // At least one exchange is played, even when the count drew 0 or was used up by
                // the charge.
                sequenceCount = Mathf.Max(1, sequenceCount);

                // Starts from Default. It drops every wait for a death against a ranged defender,
                // removes the movement-end wait when the movement is not awaited, and otherwise
                // adds the no-idle-blend flag when needed.
                PawnActionMeleeStartFight.PawnWaitType pawnWaitType = PawnActionMeleeStartFight.PawnWaitType.Default;

                if (attackerDiesAgainstArcher)
                {
                    pawnWaitType = PawnActionMeleeStartFight.PawnWaitType.None;
                }
                else if (!waitForAttackerMove)
                {
                    pawnWaitType &= ~PawnActionMeleeStartFight.PawnWaitType.WaitMovementEnd;
                }
                else if (dontWaitForMoveToIdle)
                {
                    pawnWaitType |= PawnActionMeleeStartFight.PawnWaitType.DontWaitMovementToIdle;
                }
                
                // Blocks both pawns. Its UI sync callback is counted so the controller hears only
                // after every pending point has fired.
                PawnActionMeleeStartFight meleeStartFight = CreatePawnAction<PawnActionMeleeStartFight>(attackerPawn, ActionScope.Both, true, fightSequencesIndex);
                meleeStartFight.SetPawnActionParameters(
                    new PawnActionMeleeStartFightParameters(ref fightSequence, defenderPawn, sequenceCount, pawnWaitType)
                );
                meleeStartFight.UISynchronizationPointReached = OnPawnActionUISynchronizationPoint;

                remainingUISynchronizationPoint++;
            }

            // Post-fight handling is queued for every duel. Any RLUDS chain action it creates adds
            // its own UI sync point through OnChainRLUDSChoreographyCreated.
            PawnActionMeleePostFight meleePostFight = CreatePawnAction<PawnActionMeleePostFight>(attackerPawn, ActionScope.Both, true, fightSequencesIndex);
            meleePostFight.SetPawnActionParameters(new PawnActionMeleePostFightParameters(ref fightSequence, false));
            meleePostFight.ChainRLUDSChoreographyCreated = OnChainRLUDSChoreographyCreated;

            // A pawn that survives a full exchange returns after the fight. After a soft-charge
            // death there is no return action.
            if (!attackerDiesAfterSoftCharge && !defenderDiesAfterSoftCharge)
            {
                PawnActionReturnPostFight returnPostFight = CreatePawnAction<PawnActionReturnPostFight>(attackerPawn, ActionScope.Attacker, false, fightSequencesIndex);
                returnPostFight.SetPawnActionParameters(new PawnActionReturnPostFightParameters());
            }

            // Starts only the actions queued under this pair's index.
            StartPawnActions(fightSequencesIndex);
        }

        /// <summary>
        /// Every chained choreography action becomes another point that must fire before the
        /// controller is notified.
        /// </summary>
        private void OnChainRLUDSChoreographyCreated(PawnActionUpdateChainRLUDSChoreography pawnAction)
        {
            pawnAction.UISynchronizationPointReached = OnPawnActionUISynchronizationPoint;
            remainingUISynchronizationPoint++;
        }

        /// <summary>
        /// The callback is unhooked before counting, so the same action cannot decrement the
        /// counter a second time.
        /// </summary>
        private void OnPawnActionUISynchronizationPoint(PawnActionWithUISynchronizationPoint pawnAction)
        {
            pawnAction.UISynchronizationPointReached = null;

            OnPawnActionUISynchronizationPoint();
        }

        /// <summary>
        /// Notifies the controller only when no sync points are pending and neither kill counter is
        /// above zero. For example, with two points pending, the first call returns early and the
        /// second reaches the kill check.
        /// </summary>
        private void OnPawnActionUISynchronizationPoint()
        {
            remainingUISynchronizationPoint--;

            if (remainingUISynchronizationPoint > 0)
            {
                return;
            }

            if (fightData.AttackersToKillRemaining > 0 || fightData.DefendersToKillRemaining > 0)
            {
                return;
            }

            PresentationChoreographyController.OnUISynchronizationPointReached(fightData);
        }
    }
}
