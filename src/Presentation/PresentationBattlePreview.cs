/*
 * Shows one battle preview between an attacker and a defender on the world map, and later removes
 * it. PreparePresentationBattlePreview stores the latest request and enters Delay. OnUpdate counts
 * the delay down and calls DisplayPresentationBattlePreview, which hides the real armies, marks
 * the battle area, the deployment tiles and the capture points, and queues pawn assets for every
 * living unit. OnUpdate then keeps calling UpdatePawnDefinitionsToLoad, which spends from a 3 ms
 * per-frame budget shared with the rest of battle pawn creation. When the queue is empty,
 * OnLoadingCompleted enters Preview. HidePresentationBattlePreview, the status setters and Release
 * undo the visuals, and the attacker and defender unit lists, matched by simulation unit GUID, are
 * reused for as long as each side's GUID stays the same.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationBattlePreview
    {
        /// <summary>
        /// Lifecycle of a preview. Prepare sets Delay, Display sets Loading, OnLoadingCompleted
        /// sets Preview, Hide sets Hidden (or None if it cancels a Delay), Release sets None, and
        /// the public setters set LockPreview, WaitBattleConfirmation, WaitBattleDeploymentEnd and
        /// End.
        /// </summary>
        public enum Status
        {
            None,
            Delay,
            Loading,
            Preview,
            Hidden,
            LockPreview,
            WaitBattleConfirmation,
            WaitBattleDeploymentEnd,
            End
        }

        /// <summary>
        /// One queued unit whose pawn definitions must all be loaded before its preview unit is
        /// spawned. CurrentPawnDefinitionIndex and Coroutine keep the progress between frames, so
        /// loading resumes where it stopped. BattleGroupRole picks the attacker or defender list
        /// the unit will join.
        /// </summary>
        private struct PawnDefinitionsToLoad
        {
            public PresentationPawnDefinition[] PawnDefinitions;
            public BattlePreviewUnitInfo UnitInfo;
            public BattleGroupRoleType BattleGroupRole;
            public PresentationCoroutine Coroutine;
            public int CurrentPawnDefinitionIndex;

            /// <summary>
            /// A new entry starts at the first pawn definition with no coroutine running;
            /// UpdatePawnDefinitionsToLoad starts coroutines on demand.
            /// </summary>
            public PawnDefinitionsToLoad(PresentationPawnDefinition[] pawnDefinitions, ref BattlePreviewUnitInfo unitInfo, BattleGroupRoleType battleGroupRole)
            {
                this.PawnDefinitions = pawnDefinitions;
                this.UnitInfo = unitInfo;
                this.BattleGroupRole = battleGroupRole;
                this.Coroutine = null;
                this.CurrentPawnDefinitionIndex = 0;
            }
        }

        #region Fields
        public SimulationEntityGUID AttackerGUID;
        public SimulationEntityGUID DefenderGUID;
        /// <summary>
        /// Read from the attacker's PresentationArmy in Prepare when that army exists, and set to
        /// -1 by Release.
        /// </summary>
        public int AttackerEmpireIndex;
        public PresentationArmy AttackerPresentationArmy;
        public PresentationArmy DefenderPresentationArmy;
        public BattleGroupPreview AttackerBattleGroupPreview;
        public BattleGroupPreview DefenderBattleGroupPreview;
        /// <summary>
        /// AttackerPosition decides whether the attacker army is hidden at display time, because it
        /// is hidden only when this tile is in the battle area. DefenderPosition is compared every
        /// update with the defender army's live position, and any mismatch releases the preview.
        /// </summary>
        public WorldPosition AttackerPosition;
        public WorldPosition DefenderPosition;
        public Status CurrentStatus;
        /// <summary>
        /// Resized to match each request and then filled from it. DisplayCapturePoints reads each
        /// entry's owner empire by the same index it uses for presentationCapturePoints.
        /// </summary>
        public BattleCapturePoint[] BattleCapturePoints;
        
        /// <summary>
        /// Processed from the back so entries can be removed during the loop. Release sets it to
        /// null when it still held entries.
        /// </summary>
        private ListOfStruct<PawnDefinitionsToLoad> pawnDefinitionsToLoad = new ListOfStruct<PawnDefinitionsToLoad>();
        /// <summary>
        /// Seconds left in Delay before the preview is displayed; reset to zero on display and on
        /// hide.
        /// </summary>
        private float battlePreviewDisplayTimer;
        /// <summary>
        /// Holds the request's own list object, not a copy. It drives the arena tile marking, the
        /// tile queries and the test that decides whether the attacker army is hidden.
        /// </summary>
        private System.Collections.Generic.List<WorldPosition> battleArea;

        /// <summary>
        /// Preview units per side, matched to simulation units by GUID. An entry stays in its list
        /// across requests until that side's GUID changes.
        /// </summary>
        private System.Collections.Generic.List<PresentationBattlePreviewUnit> attackerPresentationBattlePreviewUnits = new System.Collections.Generic.List<PresentationBattlePreviewUnit>();
        private System.Collections.Generic.List<PresentationBattlePreviewUnit> defenderPresentationBattlePreviewUnits = new System.Collections.Generic.List<PresentationBattlePreviewUnit>();
        /// <summary>
        /// Indexes into the snapshot ArmyInfo array for the armies that get the Preview hide flag
        /// while the preview is shown.
        /// </summary>
        private System.Collections.Generic.List<int> lockedArmyInfoIndexes = new System.Collections.Generic.List<int>();
        /// <summary>
        /// The debug layer is bound once per preview in the constructor, under a name made from the
        /// type and both GUIDs. DisplayDeploymentArea draws on it only when debug tile colours are
        /// enabled.
        /// </summary>
        private TerrainDebuggingService terrainDebuggingService;
        private int debugLayerID;
        /// <summary>
        /// Created on display and destroyed on hide and release; null whenever none exist, which
        /// turns the capture point methods into no-ops.
        /// </summary>
        private PresentationLevelBuildComponent[] presentationCapturePoints;
        #endregion

        /// <summary>
        /// Runs once the pawn queue is empty. The status is switched to Preview before both unit
        /// lists refresh their pawn visibility.
        /// </summary>
        private void OnLoadingCompleted()
        {
            Diagnostics.Log(string.Format("Preview Loading completed attacker {0}, defender {1}", this.AttackerGUID, DefenderGUID));

            this.CurrentStatus = Status.Preview;
            this.UpdatePresentationBattleUnitsVisibility(this.attackerPresentationBattlePreviewUnits);
            this.UpdatePresentationBattleUnitsVisibility(this.defenderPresentationBattlePreviewUnits);
        }

        /// <summary>
        /// Queues pawn assets for each living unit in the group that has no preview unit yet, and
        /// only repositions the units that already exist. The visual affinity search falls back to
        /// index 0 when no name matches. For example, with affinities [A, B, C], a unit wanting B
        /// uses index 1 and a unit wanting D uses index 0. This method spawns no units itself;
        /// UpdatePawnDefinitionsToLoad spawns them once their assets are in.
        /// </summary>
        private void AddPawnDefinitionsToLoad(ref BattleGroupPreview battleGroupPreview, System.Collections.Generic.List<PresentationBattlePreviewUnit> previewUnits)
        {
            int count = previewUnits.Count;
            for (int i = 0, length = battleGroupPreview.BattlePreviewUnitInfos.Length; i < length; i++)
            {
                ref BattlePreviewUnitInfo battlePreviewUnitInfo = ref battleGroupPreview.BattlePreviewUnitInfos.Data[i];
                // A health ratio of zero or below means the unit is dead in battle, so it gets no
                // preview model and no queued assets.
                if (battlePreviewUnitInfo.HealthRatio <= FixedPoint.Zero)
                {
                    continue;
                }

                bool isSimulationUnitAlreadyPresent = false;
                for (int j = 0; j < count; j++)
                {
                    PresentationBattlePreviewUnit previewUnit = previewUnits[j];
                    if (previewUnit.SimulationEntityGuid == battlePreviewUnitInfo.BattleUnitGuid)
                    {
                        // The position is pushed to an existing preview unit only when the request
                        // moved it.
                        if (previewUnit.WorldPosition != battlePreviewUnitInfo.WorldPosition)
                        {
                            previewUnit.UpdatePosition(battlePreviewUnitInfo.WorldPosition);
                        }
                        isSimulationUnitAlreadyPresent = true;
                        break;
                    }
                }

                if (!isSimulationUnitAlreadyPresent)
                {
                    // The unit definition is looked up by name in the factory database and cast to
                    // the simulation UnitDefinition to reach its presentation data.
                    PresentationUnitDefinition presentationUnitDefinition = (Presentation.PresentationEntityFactoryController.UnitDefinitionDatabase.GetValue(battlePreviewUnitInfo.UnitDefinitionName) as Data.Simulation.UnitDefinition).PresentationUnitDefinition;
                    int pawnDefinitionsIndex = 0;
                    for (int k = 0, visualAffinityCount = presentationUnitDefinition.PawnDefinitionsPerVisualAffinities.Length; k < visualAffinityCount; k++)
                    {
                        if (presentationUnitDefinition.PawnDefinitionsPerVisualAffinities[k].VisualAffinityName == battlePreviewUnitInfo.VisualAffinityName)
                        {
                            pawnDefinitionsIndex = k;
                            break;
                        }
                    }

                   
                    PresentationPawnDefinition[] pawnDefinitions = presentationUnitDefinition.PawnDefinitionsPerVisualAffinities[pawnDefinitionsIndex].PresentationPawns;
                    // The entry records the group's role so that the finished unit later lands in
                    // the attacker or defender list.
                    var pawnDefinitionToLoad = new PawnDefinitionsToLoad(pawnDefinitions, ref battlePreviewUnitInfo, battleGroupPreview.BattleGroupRole);
                    this.pawnDefinitionsToLoad.Add(ref pawnDefinitionToLoad);
                }
            }
        }

        /// <summary>
        /// Advances the pawn queue under a shared 3 ms per-frame budget kept in
        /// PresentationBattleController.BattlePawnCreationTimeSpentThisFrame, measured in
        /// milliseconds. When the budget is already used, the method returns at once. Otherwise,
        /// for each entry from the back, it walks through the pawn definitions. A definition whose
        /// assets are already loaded is passed at once. An unloaded one starts a single coroutine
        /// and waits, via break, until that coroutine finishes; the index is kept, so a later call
        /// picks up at the same pawn.
        /// </summary>
        private void UpdatePawnDefinitionsToLoad()
        {
            if (PresentationBattleController.BattlePawnCreationTimeSpentThisFrame >= 3)
            {
                return;
            }

            HighPerformanceCounter.QueryPerformanceCounter(out long before);
            // The loop runs backwards so that RemoveAt(i) does not shift entries still to be
            // visited.
            for (int i = this.pawnDefinitionsToLoad.Length - 1; i >= 0; i--)
            {
                ref PawnDefinitionsToLoad pawnDefinitionToLoad = ref this.pawnDefinitionsToLoad.Data[i];
                int pawnDefinitionToLoadCount = pawnDefinitionToLoad.PawnDefinitions.Length;
                
                while (pawnDefinitionToLoad.CurrentPawnDefinitionIndex < pawnDefinitionToLoadCount)
                {
                    PresentationPawnDefinition pawnDefinition = pawnDefinitionToLoad.PawnDefinitions[pawnDefinitionToLoad.CurrentPawnDefinitionIndex];
                    
                    if (!pawnDefinition.HaveAssetsBeenLoaded)
                    {
                        // A coroutine is started only once per pawn definition. Later calls reuse
                        // the stored coroutine and only poll whether it has finished.
                        if (pawnDefinitionToLoad.Coroutine == null)
                        {
                            PresentationCoroutine coroutine = Presentation.PresentationCoroutineController.StartCoroutine<PresentationPawnDefinition>(this, PresentationPawnDefinitionLoader.AsyncLoadPresentationPawnDefinition, pawnDefinition);  
                            pawnDefinitionToLoad.Coroutine = coroutine;
                        }

                        // An unfinished load stops this entry for now and leaves its index in
                        // place; the method moves on to the next entry.
                        if (!pawnDefinitionToLoad.Coroutine.IsFinished)
                        {
                            break;
                        }
                    }
                    
                    // Moving to the next pawn clears the coroutine, so the next unloaded pawn
                    // starts its own coroutine.
                    pawnDefinitionToLoad.CurrentPawnDefinitionIndex ++;
                    pawnDefinitionToLoad.Coroutine = null;
                }

                // Only an entry whose every pawn definition has been processed is turned into a
                // preview unit, updated from its stored info and removed from the queue.
                if (pawnDefinitionToLoad.CurrentPawnDefinitionIndex == pawnDefinitionToLoadCount)
                {
                    ref BattlePreviewUnitInfo unitInfo = ref pawnDefinitionToLoad.UnitInfo;
                    if (pawnDefinitionToLoad.BattleGroupRole == BattleGroupRoleType.Attacker)
                    {
                        var presentationBattlePreviewUnit = this.CreateBattlePreviewUnit(ref unitInfo, this.attackerPresentationBattlePreviewUnits);
                        this.UpdateBattlePreviewUnit(ref unitInfo, presentationBattlePreviewUnit, ref this.AttackerBattleGroupPreview);
                    }
                    else
                    {
                        var presentationBattlePreviewUnit = this.CreateBattlePreviewUnit(ref unitInfo, this.defenderPresentationBattlePreviewUnits);
                        this.UpdateBattlePreviewUnit(ref unitInfo, presentationBattlePreviewUnit, ref this.DefenderBattleGroupPreview);
                    }
                    
                    this.pawnDefinitionsToLoad.RemoveAt(i);
                }

                // Profiling
                HighPerformanceCounter.QueryPerformanceCounter(out long after);
                // Converts performance-counter ticks to milliseconds: 1000 × ticks / frequency.
                // For example, 30,000 ticks at 10,000,000 Hz gives 3 ms. The time is measured from
                // the start of the call, so it grows with each entry handled.
                double time = 1000 * (after - before) / (double)HighPerformanceCounter.PerformanceFrequency;
                // When the total would reach 3 ms, the elapsed time is added to the shared counter
                // and the rest of the queue waits for a later frame. For example, a counter at 1.2
                // ms plus 2 ms here gives 3.2 ms, and a second call in the same frame then returns
                // at its first check.
                if (PresentationBattleController.BattlePawnCreationTimeSpentThisFrame + time >= 3)
                {
                    PresentationBattleController.BattlePawnCreationTimeSpentThisFrame += time;
                    return;
                }
            }
        }

        /// <summary>
        /// Stores both GUIDs and binds a terrain debug layer from render context instance 0. The
        /// preview then stays in None until PreparePresentationBattlePreview is called.
        /// </summary>
        public PresentationBattlePreview(SimulationEntityGUID attackerGuid, SimulationEntityGUID defenderGuid, uint requestTicketNumber)
        {
            Diagnostics.Log(string.Format("CreatePresentationBattlePreview attacker #{0}, defender #{1}", this.AttackerGUID, this.DefenderGUID));
            this.AttackerGUID = attackerGuid;
            this.DefenderGUID = defenderGuid;

            this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>(0);
            this.debugLayerID = this.terrainDebuggingService.BindDebugLayer($"{this.GetType()} {AttackerGUID.ToString()} {DefenderGUID.ToString()}");
        }

        /// <summary>
        /// Takes the latest request and schedules display after the controller's delay. An invalid
        /// or finished request is logged and ignored, and it leaves every field and the status
        /// unchanged. Calling this again while the preview is shown puts it back into Delay; units
        /// that already exist are kept and later repositioned rather than recreated.
        /// </summary>
        public void PreparePresentationBattlePreview(RequestBattlePreview battlePreviewRequest)
        {
            if(!battlePreviewRequest.IsValid)
            {
                Diagnostics.Log(string.Format("BattlePreviewRequest encountered an invalid battle #{0}, skip preview.", battlePreviewRequest.BattleGUID));
                return;
            }

            if(battlePreviewRequest.IsFinished)
            {
                Diagnostics.Log(string.Format("BattlePreviewRequest encountered a finished battle #{0}, skip preview.", battlePreviewRequest.BattleGUID));
                return;
            }

            Diagnostics.Log(string.Format("PreparePresentationBattlePreview attacker #{0}, defender #{1}, battle #{2}", this.AttackerGUID, this.DefenderGUID, battlePreviewRequest.BattleGUID));

            this.AttackerPosition = battlePreviewRequest.AttackerPosition;
            this.DefenderPosition = battlePreviewRequest.DefenderPosition;
            this.AttackerBattleGroupPreview = battlePreviewRequest.AttackerBattleGroupPreview;
            this.DefenderBattleGroupPreview = battlePreviewRequest.DefenderBattleGroupPreview;
            // A null array counts as zero capture points. For example, if 3 points were stored and
            // the request has 2, the array is resized to 2 and filled. If both counts are 0, the
            // array keeps its current value, which may be null.
            var previousCaptureCount = this.BattleCapturePoints?.Length ?? 0;
            var requestedBattleCapturePointCount = battlePreviewRequest.BattleCapturePoints?.Length ?? 0;

            if (requestedBattleCapturePointCount != previousCaptureCount)
            {
                Array.Resize(ref this.BattleCapturePoints, requestedBattleCapturePointCount);
            }

            if (requestedBattleCapturePointCount > 0) 
            {
                battlePreviewRequest.BattleCapturePoints.CopyTo(ref this.BattleCapturePoints);
            }

            this.battleArea = battlePreviewRequest.BattleArea;

            // A changed attacker GUID empties the attacker list so that preview units are built
            // again for the new army; the defender is handled the same way below.
            if(this.AttackerGUID != battlePreviewRequest.AttackerGUID)
            {
                this.AttackerGUID = battlePreviewRequest.AttackerGUID;
                attackerPresentationBattlePreviewUnits.Clear();
            }

            if(this.DefenderGUID != battlePreviewRequest.DefenderGUID)
            {
                this.DefenderGUID = battlePreviewRequest.DefenderGUID;
                defenderPresentationBattlePreviewUnits.Clear();
            }

            // The locked army indexes are replaced by the request's list, not merged with the old
            // ones.
            this.lockedArmyInfoIndexes.Clear();
            this.lockedArmyInfoIndexes.AddRange(battlePreviewRequest.LockedArmyInfoIndexes);

            // A lookup that finds no army keeps the previously stored army reference and empire
            // index.
            PresentationArmy attackerPresentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(this.AttackerGUID);
            if(attackerPresentationArmy != null)
            {
                this.AttackerPresentationArmy = attackerPresentationArmy;
                this.AttackerEmpireIndex = attackerPresentationArmy.EmpireIndex;
            }

            PresentationArmy defenderPresentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(this.DefenderGUID);
            if(defenderPresentationArmy != null)
            {
                this.DefenderPresentationArmy = defenderPresentationArmy;
            }

            this.CurrentStatus = Status.Delay;
            this.battlePreviewDisplayTimer = Presentation.PresentationBattlePreviewController.BattlePreviewDisplayDelay;
        }

        /// <summary>
        /// Rebuilds the preview units from a request at once, with no delay and no asset queue,
        /// because CreateBattlePreviewUnit is called directly. The status is left unchanged. The
        /// check against the presentation battle is made only for a non-zero battle GUID, and it
        /// skips the rebuild once the battle state is ContenderRound or later in enum order.
        /// </summary>
        public void RestorePresentationBattlePreview(RequestBattlePreview battlePreviewRequest)
        {
            if(!battlePreviewRequest.IsValid)
            {
                Diagnostics.Log(string.Format("RestorePresentationBattlePreview skipped due to invalid battle #{0}", battlePreviewRequest.BattleGUID));
                return;
            }

            if(battlePreviewRequest.IsFinished)
            {
                Diagnostics.Log(string.Format("RestorePresentationBattlePreview skipped due to ended battle #{0}", battlePreviewRequest.BattleGUID));
                return;
            }

            if(battlePreviewRequest.BattleGUID != SimulationEntityGUID.Zero)
            {
                if(!Presentation.PresentationBattleReportController.TryGetBattle(battlePreviewRequest.BattleGUID, out PresentationBattle presentationBattle))
                {
                    Diagnostics.Log(string.Format("RestorePresentationBattlePreview for Battle #{0} skipped due to invalid presentationBattle", battlePreviewRequest.BattleGUID));
                    return;
                }

                if(presentationBattle.CurrentBattleState >= PresentationBattleStatus.ContenderRound)
                {
                    Diagnostics.Log(string.Format("RestorePresentationBattlePreview for Battle #{0} skipped due to CurrentBattleState '{1}'", presentationBattle.BattleGuid, presentationBattle.CurrentBattleState));
                    return;
                }
            }

            Diagnostics.Log(string.Format("RestorePresentationBattlePreview attacker #{0}, defender #{1}, battle #{2}", this.AttackerGUID, this.DefenderGUID, battlePreviewRequest.BattleGUID));

            // Each group's own BattleGroupRole decides which list it fills; the GUID passed with
            // it only resets that list when it differs.
            CreatePresentationBattleUnits(battlePreviewRequest.AttackerGUID, ref battlePreviewRequest.AttackerBattleGroupPreview);
            CreatePresentationBattleUnits(battlePreviewRequest.DefenderGUID, ref battlePreviewRequest.DefenderBattleGroupPreview);
        }

        /// <summary>
        /// Removes everything DisplayPresentationBattlePreview drew and clears the Preview hide
        /// flags. When it is called from preview locking while the status is LockPreview, the
        /// status and the pawn queue are kept and only unit visibility is refreshed. Otherwise the
        /// status becomes Hidden, the queue is emptied, coroutines started by this preview are
        /// stopped, and the delay timer is reset.
        /// </summary>
        public void HidePresentationBattlePreview(bool fromPreviewLocking = false)
        {
            if(this.CurrentStatus == Status.None)
            {
                return;
            }

            if(this.CurrentStatus == Status.Hidden)
            {
                return;
            }

            // In Delay nothing has been drawn yet, so cancelling only returns to None and OnUpdate
            // stops counting down.
            if(this.CurrentStatus == Status.Delay)
            {
                // Cancel display request
                this.CurrentStatus = Status.None;
                return;
            }

            Diagnostics.Log(string.Format("HidePresentationBattlePreview attacker #{0}, defender #{1}", this.AttackerGUID, this.DefenderGUID));

            this.DisplayBattleArena(false);
            this.DisplayCapturePoints(false);
            // The capture point channels are cleared and the objects destroyed, so the next
            // display creates them again.
            this.DestroyPresentationCapturePoints();

            this.DisplayDeploymentArea(ref this.AttackerBattleGroupPreview, false);
            this.DisplayDeploymentArea(ref this.DefenderBattleGroupPreview, false);
    
            this.ClearArmiesPreviewVisibilityFlags();

            if (this.CurrentStatus == Status.LockPreview && fromPreviewLocking)
            {
                this.UpdatePresentationBattleUnitsVisibility(attackerPresentationBattlePreviewUnits);
                this.UpdatePresentationBattleUnitsVisibility(defenderPresentationBattlePreviewUnits);
            }
            else
            {
                this.CurrentStatus = Status.Hidden;
                this.UpdatePresentationBattleUnitsVisibility(attackerPresentationBattlePreviewUnits);
                this.UpdatePresentationBattleUnitsVisibility(defenderPresentationBattlePreviewUnits);
            
                if (pawnDefinitionsToLoad.Length > 0)
                {
                    this.pawnDefinitionsToLoad.Clear();
                    Presentation.PresentationCoroutineController.StopCoroutinesFrom(this);
                }
                
                this.battlePreviewDisplayTimer = 0.0f;
            }
        }

        /// <summary>
        /// Removes only the Preview hide flag from both armies, the locked armies and both groups'
        /// reinforcements. The armies are looked up again by GUID instead of using the stored army
        /// references.
        /// </summary>
        public void ClearArmiesPreviewVisibilityFlags()
        {
            PresentationArmy attackerPresentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(this.AttackerGUID);
            if(attackerPresentationArmy != null)
            {
                attackerPresentationArmy.SetHiddenByFlag(false, PresentationHideFlags.Preview);
            }

            PresentationArmy defenderPresentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(this.DefenderGUID);
            if(defenderPresentationArmy != null)
            {
                defenderPresentationArmy.SetHiddenByFlag(false, PresentationHideFlags.Preview);
            }

            HideArmyLockedInBattle(false);
            HideReinforcementInBattle(ref this.AttackerBattleGroupPreview, false);
            HideReinforcementInBattle(ref this.DefenderBattleGroupPreview, false);
        }

        /// <summary>
        /// Changes only the status; visibility is refreshed later, when Hide is called from preview
        /// locking.
        /// </summary>
        public void SetLockPreviewStatus()
        {
            this.CurrentStatus = Status.LockPreview;
        }

        /// <summary>
        /// Each of these setters refreshes pawn visibility on both unit lists after changing the
        /// status.
        /// </summary>
        public void SetEndStatus()
        {
            this.CurrentStatus = Status.End;
            this.UpdatePresentationBattleUnitsVisibility(attackerPresentationBattlePreviewUnits);
            this.UpdatePresentationBattleUnitsVisibility(defenderPresentationBattlePreviewUnits);
        }

        public void SetWaitBattleDeploymentEndStatus()
        {
            this.CurrentStatus = Status.WaitBattleDeploymentEnd;
            this.UpdatePresentationBattleUnitsVisibility(attackerPresentationBattlePreviewUnits);
            this.UpdatePresentationBattleUnitsVisibility(defenderPresentationBattlePreviewUnits);
        }

        public void SetWaitBattleConfirmationStatus()
        {
            this.CurrentStatus = Status.WaitBattleConfirmation;
            this.UpdatePresentationBattleUnitsVisibility(attackerPresentationBattlePreviewUnits);
            this.UpdatePresentationBattleUnitsVisibility(defenderPresentationBattlePreviewUnits);
        }

        /// <summary>
        /// Tears the preview down. It clears the Preview hide flags, stops any loading, releases
        /// every preview unit with the default policy, destroys the capture points, and resets the
        /// identity fields to Zero, default, -1 and Invalid with status None.
        /// </summary>
        public void Release()
        {
            this.ClearArmiesPreviewVisibilityFlags();

            // The cast to object makes the null test a plain reference comparison.
            if ((object)this.pawnDefinitionsToLoad != null && this.pawnDefinitionsToLoad.Length > 0)
            {
                Presentation.PresentationCoroutineController?.StopCoroutinesFrom(this);
                this.pawnDefinitionsToLoad = null;
            }
           
            DestroyPresentationBattleUnits(this.attackerPresentationBattlePreviewUnits);
            DestroyPresentationBattleUnits(this.defenderPresentationBattlePreviewUnits);
            this.DestroyPresentationCapturePoints();

            this.AttackerGUID = SimulationEntityGUID.Zero;
            this.DefenderGUID = SimulationEntityGUID.Zero;
            this.AttackerBattleGroupPreview = default(BattleGroupPreview);
            this.DefenderBattleGroupPreview = default(BattleGroupPreview);
            this.AttackerEmpireIndex = -1;
            this.AttackerPresentationArmy = null;
            this.DefenderPresentationArmy = null;
            this.AttackerPosition = WorldPosition.Invalid;
            this.DefenderPosition = WorldPosition.Invalid;
            this.CurrentStatus = Status.None;
        }

        /// <summary>
        /// Converts the tile index to a WorldPosition and searches the battle area linearly. An
        /// invalid position returns false before the search. For example, a tile that appears in
        /// battleArea returns true, and any other tile returns false.
        /// </summary>
        public bool IsTileInsideBattlePreviewArea(int tileIndex)
        {
            WorldPosition worldPosition = new WorldPosition(tileIndex);
            if (!worldPosition.IsWorldPositionValid())
            {
                return false;
            }

            for (int i = 0, length = this.battleArea.Count; i < length; i++)
            {
                if (this.battleArea[i] == worldPosition)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs once per frame. The Delay and Loading checks are separate ifs. When the delay
        /// expires and DisplayPresentationBattlePreview leaves the status at Loading, the same
        /// frame also advances the queue. During Loading the method returns before the
        /// defender-move check and the per-unit updates.
        /// </summary>
        internal void OnUpdate()
        {
            if (this.CurrentStatus == Status.Delay)
            {
                // The timer counts down by Unity's frame delta. For example, a 0.5 s delay at 60
                // fps expires after about 30 frames.
                this.battlePreviewDisplayTimer -= UnityEngine.Time.deltaTime;
                if (this.battlePreviewDisplayTimer <= 0.0f)
                {
                    this.DisplayPresentationBattlePreview();
                    this.battlePreviewDisplayTimer = 0.0f;
                }
            }
            
            if (this.CurrentStatus == Status.Loading)
            {
                if (pawnDefinitionsToLoad.Length == 0)
                {
                    this.OnLoadingCompleted();
                }
                else
                {
                    this.UpdatePawnDefinitionsToLoad();
                }

                return;
            }

            if(this.DefenderPresentationArmy != null)
            {
                // If the defender army has moved off the position recorded by the request, the
                // army cursor's pathfinding feedback is refreshed and the controller is asked to
                // release this preview. The method then returns, so the units are not updated this
                // frame.
                if(this.DefenderPresentationArmy.WorldPosition != this.DefenderPosition)
                {
                    if(Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor)
                    {
                        armyCursor.RefreshAsyncRequestDynamicPathfindingFeedback();
                    }

                    Presentation.PresentationBattlePreviewController.ReleasePresentationBattlePreview(this.AttackerGUID, this.DefenderGUID, true);
                    return;
                }
            }

            // Outside Loading, every preview unit on both sides is updated whatever the status is.
            int attackerBattleUnitsCount = attackerPresentationBattlePreviewUnits.Count;
            for (int i = 0; i < attackerBattleUnitsCount; i++)
            {
                attackerPresentationBattlePreviewUnits[i].OnUpdate();
            }

            int defenderBattleUnitsCount = defenderPresentationBattlePreviewUnits.Count;
            for (int i = 0; i < defenderBattleUnitsCount; i++)
            {
                defenderPresentationBattlePreviewUnits[i].OnUpdate();
            }
        }

        /// <summary>
        /// Forwards late update to every preview unit on both sides whatever the status is.
        /// </summary>
        internal void OnLateUpdate()
        {
            int attackerBattleUnitsCount = attackerPresentationBattlePreviewUnits.Count;
            for (int i = 0; i < attackerBattleUnitsCount; i++)
            {
                attackerPresentationBattlePreviewUnits[i].OnLateUpdate();
            }

            int defenderBattleUnitsCount = defenderPresentationBattlePreviewUnits.Count;
            for (int i = 0; i < defenderBattleUnitsCount; i++)
            {
                defenderPresentationBattlePreviewUnits[i].OnLateUpdate();
            }
        }

        /// <summary>
        /// Shows the preview. It hides the armies involved, enters Loading, creates and shows the
        /// capture points, the arena and the deployment areas, and queues pawn assets for both
        /// sides. The time spent on this setup is charged to the shared pawn budget. Then either
        /// the queue starts loading or, if nothing needs loading, the preview completes at once.
        /// The controller is notified in both cases.
        /// </summary>
        private void DisplayPresentationBattlePreview()
        {
            Diagnostics.Log(string.Format("DisplayPresentationBattlePreview attacker {0}, defender {1}", this.AttackerGUID, this.DefenderGUID));

            HighPerformanceCounter.QueryPerformanceCounter(out long before);
            // The attacker army is hidden only when its tile lies in the battle area; the defender
            // army is always hidden when it exists.
            if (this.AttackerPresentationArmy != null && this.battleArea.Contains(this.AttackerPosition))
            {
                this.AttackerPresentationArmy.SetHiddenByFlag(true, PresentationHideFlags.Preview);
            }

            if(this.DefenderPresentationArmy != null)
            {
                this.DefenderPresentationArmy.SetHiddenByFlag(true, PresentationHideFlags.Preview);
            }

            HideArmyLockedInBattle(true);
            HideReinforcementInBattle(ref this.AttackerBattleGroupPreview, true);
            HideReinforcementInBattle(ref this.DefenderBattleGroupPreview, true);
            
            // Loading is set before the queue is filled so that OnUpdate drives the loading from
            // the next frame on.
            this.CurrentStatus = Status.Loading;

            this.CreatePresentationCapturePoints();
            this.DisplayCapturePoints(true);
            this.DisplayBattleArena(true);
            this.DisplayDeploymentArea(ref this.AttackerBattleGroupPreview, true);
            this.DisplayDeploymentArea(ref this.DefenderBattleGroupPreview, true);

            this.AddPawnDefinitionsToLoad(ref this.AttackerBattleGroupPreview, this.attackerPresentationBattlePreviewUnits);
            this.AddPawnDefinitionsToLoad(ref this.DefenderBattleGroupPreview, this.defenderPresentationBattlePreviewUnits);
            
            HighPerformanceCounter.QueryPerformanceCounter(out long after);
            double time = 1000 * (after - before) / (double)HighPerformanceCounter.PerformanceFrequency;
            // Charging the setup time means the following UpdatePawnDefinitionsToLoad call may do
            // nothing this frame. For example, 3.4 ms of setup on a counter at 0 uses up the
            // budget.
            PresentationBattleController.BattlePawnCreationTimeSpentThisFrame += time;

            if (this.pawnDefinitionsToLoad.Length > 0)
            {
                this.UpdatePawnDefinitionsToLoad();
            }
            else
            {
                this.OnLoadingCompleted();
            }
            
            Presentation.PresentationBattlePreviewController.OnDisplayBattlePreview(this, true);
        }

        /// <summary>
        /// Picks the attacker or defender list from the group's role and empties that list first
        /// when the stored GUID for that role differs from entityGuid. A role other than Attacker
        /// or Defender throws ArgumentOutOfRangeException.
        /// </summary>
        private void CreatePresentationBattleUnits(SimulationEntityGUID entityGuid, ref BattleGroupPreview battleGroupPreview)
        {
            switch(battleGroupPreview.BattleGroupRole)
            {
                case BattleGroupRoleType.Attacker:
                    if(this.AttackerGUID != entityGuid)
                    {
                        this.AttackerGUID = entityGuid;
                        attackerPresentationBattlePreviewUnits.Clear();
                    }
                    CreatePresentationBattleUnits(battleGroupPreview, attackerPresentationBattlePreviewUnits);
                    break;

                case BattleGroupRoleType.Defender:
                    if(this.DefenderGUID != entityGuid)
                    {
                        this.DefenderGUID = entityGuid;
                        defenderPresentationBattlePreviewUnits.Clear();
                    }
                    CreatePresentationBattleUnits(battleGroupPreview, defenderPresentationBattlePreviewUnits);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Refreshes pawn visibility for one side chosen by role. Other roles throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void UpdatePresentationBattleUnitsVisibility(BattleGroupRoleType battleGroupRole)
        {
            switch(battleGroupRole)
            {
                case BattleGroupRoleType.Attacker:
                    UpdatePresentationBattleUnitsVisibility(attackerPresentationBattlePreviewUnits);
                    break;

                case BattleGroupRoleType.Defender:
                    UpdatePresentationBattleUnitsVisibility(defenderPresentationBattlePreviewUnits);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// For each living unit, finds its preview unit by simulation GUID or creates one
        /// immediately, then updates it from the unit info. The scan reassigns battlePreviewUnit at
        /// every step, so presentationIndex, not the reference, tells whether a match was found.
        /// Without a match, the newly created unit replaces whatever element was scanned last.
        /// </summary>
        private void CreatePresentationBattleUnits(BattleGroupPreview battleGroupPreview, System.Collections.Generic.List<PresentationBattlePreviewUnit> presentationBattlePreviewUnits)
        {
            for(int i = 0, length = battleGroupPreview.BattlePreviewUnitInfos.Length; i < length; i++)
            {
                ref BattlePreviewUnitInfo battlePreviewUnitInfo = ref battleGroupPreview.BattlePreviewUnitInfos.Data[i];

                if(battlePreviewUnitInfo.HealthRatio <= 0)
                {
                    // unit is dead and no longer present in battle
                    // no need to create a presentation model for it
                    continue;
                }

                PresentationBattlePreviewUnit battlePreviewUnit = null;
                int presentationIndex = -1;
                for(int j = 0, count = presentationBattlePreviewUnits.Count; j < count; j++)
                {
                    battlePreviewUnit = presentationBattlePreviewUnits[j];
                    if(battlePreviewUnit.SimulationEntityGuid == battlePreviewUnitInfo.BattleUnitGuid)
                    {
                        presentationIndex = j;
                        break;
                    }
                }

                if(presentationIndex == -1)
                {
                    battlePreviewUnit = CreateBattlePreviewUnit(ref battlePreviewUnitInfo, presentationBattlePreviewUnits);
                }

                if(battlePreviewUnit != null)
                {
                    UpdateBattlePreviewUnit(ref battlePreviewUnitInfo, battlePreviewUnit, ref battleGroupPreview);
                }
            }
        }

        /// <summary>
        /// Brings one preview unit in line with the latest unit info. A unit without a
        /// PresentationUnit gets one, with pawns built for the water state of its tile. Otherwise
        /// the stored info is compared with the new info, and pawns are rebuilt only when the
        /// health, the unit definition or the water state changed. Pawn visibility and a teleport
        /// rotation to the group's directions are applied in both cases.
        /// </summary>
        private void UpdateBattlePreviewUnit(ref BattlePreviewUnitInfo battleUnitInfo, PresentationBattlePreviewUnit battlePreviewUnit, ref BattleGroupPreview battleGroupPreview)
        {
            bool isPositionInWater = Presentation.PresentationWorldController.IsPositionInWater(battleUnitInfo.WorldPosition);
            if (battlePreviewUnit.PresentationUnit == null)
            {
                battlePreviewUnit.CreatePresentationUnit();
                battlePreviewUnit.PresentationUnit.UpdatePawns(isPositionInWater);
            }
            else
            {
                bool hasNewUnitDefinitionName = battlePreviewUnit.BattlePreviewUnitInfo.UnitDefinitionName != battleUnitInfo.UnitDefinitionName;
                bool hasNewHealth = battlePreviewUnit.BattlePreviewUnitInfo.HealthRatio != battleUnitInfo.HealthRatio;
                bool hasNewPosition = battlePreviewUnit.BattlePreviewUnitInfo.WorldPosition != battleUnitInfo.WorldPosition;
                bool hasNewWaterVisual = false;

                // The water state is checked only after a move. For example, a move from a land
                // tile to a water tile sets hasNewWaterVisual, while a move from water to water
                // only updates the position.
                if (hasNewPosition)
                {
                    bool wateredVisualActivity = Presentation.PresentationWorldController.IsPositionInWater(battlePreviewUnit.BattlePreviewUnitInfo.WorldPosition);
                    hasNewWaterVisual = wateredVisualActivity != isPositionInWater;
                }

                // All the change flags are computed from the old stored info, so they must be
                // worked out before this assignment overwrites it.
                battlePreviewUnit.BattlePreviewUnitInfo = battleUnitInfo;
                if (hasNewPosition)
                {
                    battlePreviewUnit.UpdatePosition(battleUnitInfo.WorldPosition);
                }

                if (hasNewUnitDefinitionName)
                {
                    battlePreviewUnit.UpdatePresentationUnitDefinition();
                }

                if (hasNewHealth || hasNewUnitDefinitionName || hasNewWaterVisual)
                {
                    battlePreviewUnit.PresentationUnit.UpdatePawns(isPositionInWater);
                }
            }

            battlePreviewUnit.UpdatePawnsVisibility();
            battlePreviewUnit.PresentationUnit.DoRotateToDirection(battleGroupPreview.BattlePreviewUnitDirections, FormationMoveBehaviour.Teleport, null);
        }

        /// <summary>
        /// Instantiates the preview unit prefab from the factory settings, initializes it with this
        /// preview and the unit info, and appends it to the given list. The caller must pass the
        /// list that matches the unit's role.
        /// </summary>
        private PresentationBattlePreviewUnit CreateBattlePreviewUnit(ref BattlePreviewUnitInfo battlePreviewUnitInfo, System.Collections.Generic.List<PresentationBattlePreviewUnit> presentationBattlePreviewUnits)
        {
            PresentationBattlePreviewUnit battlePreviewUnit = UnityEngine.Object.Instantiate(PresentationEntityFactoryControllerSettings.Instance.PresentationBattlePreviewUnitPrefab);
            battlePreviewUnit.Initialize(this, battlePreviewUnitInfo);

            presentationBattlePreviewUnits.Add(battlePreviewUnit);
            return battlePreviewUnit;
        }

        private void UpdatePresentationBattleUnitsVisibility(System.Collections.Generic.List<PresentationBattlePreviewUnit> presentationBattlePreviewUnits)
        {
            for(int i = 0, length = presentationBattlePreviewUnits.Count; i < length; i++)
            {
                presentationBattlePreviewUnits[i].UpdatePawnsVisibility();
            }
        }

        /// <summary>
        /// Releases every unit in the list with the default policy; the list itself is not emptied
        /// here.
        /// </summary>
        private void DestroyPresentationBattleUnits(System.Collections.Generic.List<PresentationBattlePreviewUnit> presentationBattlePreviewUnits)
        {
            for(int i = 0, length = presentationBattlePreviewUnits.Count; i < length; i++) 
            {
                presentationBattlePreviewUnits[i].Release(PresentationEntity.ReleasePolicy.Default);
            }
        }

        /// <summary>
        /// Sets or clears the Preview hide flag on each locked army. Snapshot entries whose GUID is
        /// Zero, and armies with no presentation object, are skipped.
        /// </summary>
        private void HideArmyLockedInBattle(bool hide)
        {
            for(int i = 0, length = this.lockedArmyInfoIndexes.Count; i < length; i++)
            {
                int armyInfoIndex = this.lockedArmyInfoIndexes[i];
                ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];
                
                if(armyInfo.SimulationEntityGUID == Simulation.SimulationEntityGUID.Zero)
                {
                    continue;
                }

                PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
                if(presentationArmy != null)
                {
                    presentationArmy.SetHiddenByFlag(hide, PresentationHideFlags.Preview);
                }
            }
        }

        /// <summary>
        /// Does the same for a group's reinforcement armies; a null index list means there are
        /// none.
        /// </summary>
        private void HideReinforcementInBattle(ref BattleGroupPreview battleGroupPreview, bool hide)
        {
            if(battleGroupPreview.ReinforcementArmyInfoIndexes == null)
            {
                return;
            }

            for(int i = 0, length = battleGroupPreview.ReinforcementArmyInfoIndexes.Count; i < length; i++)
            {
                int armyInfoIndex = battleGroupPreview.ReinforcementArmyInfoIndexes[i];
                ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];
                
                if(armyInfo.SimulationEntityGUID == Simulation.SimulationEntityGUID.Zero)
                {
                    continue;
                }

                PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
                if(presentationArmy != null)
                {
                    presentationArmy.SetHiddenByFlag(hide, PresentationHideFlags.Preview);
                }
            }
        }

        /// <summary>
        /// Marks or unmarks every battle-area tile on the world map feedback. When showing, each
        /// tile's battle index is the attacker GUID as a ulong; when hiding, it is ulong.MaxValue.
        /// The selected flag follows show, and the previewed flag is set to true in both cases.
        /// Without a terrain controller, or with no battle area, nothing happens.
        /// </summary>
        private void DisplayBattleArena(bool show)
        {
            if(Presentation.PresentationTerrainController == null)
            {
                return;
            }

            if(this.battleArea != null)
            {
                for(int i = 0, length = this.battleArea.Count; i < length; i++)
                {
                    Hexagon.OffsetCoords hexOdd = this.battleArea[i].ToHexagonOffsetCoords();
                    Presentation.WorldMapFeedbackProvider.SetBattleIndex(hexOdd, show ? (ulong)this.AttackerGUID : ulong.MaxValue, false);
                    Presentation.WorldMapFeedbackProvider.SetBattleSelected(hexOdd, show);
                    Presentation.WorldMapFeedbackProvider.SetBattlePreviewed(hexOdd, true);
                }
            }
        }

        /// <summary>
        /// Marks or unmarks the group's deployment tiles, tagged with the group's empire index. A
        /// missing terrain controller, a null area, null tile indexes or zero tiles make it a
        /// no-op. The terrain debug overlay is drawn only when the debug tile colour's alpha is
        /// above zero.
        /// </summary>
        private void DisplayDeploymentArea(ref BattleGroupPreview battleGroupPreview, bool show)
        {
            if(Presentation.PresentationTerrainController == null)
            {
                return;
            }

            CustomTileIndexArea deploymentArea = battleGroupPreview.DeploymentArea;
            if (deploymentArea == null ||  deploymentArea.TileIndexes == null || deploymentArea.TileIndexesCount == 0)
            {
                return;
            }

            if (Presentation.PresentationBattleReportController.DebugTileColorData.Alpha > 0)
            {
                TerrainDebuggingServiceExtension.DisplayDeploymentPosition(this.terrainDebuggingService, this.debugLayerID, ref deploymentArea, show, battleGroupPreview.EmpireIndex);
            }

            for (int i = 0, length = deploymentArea.TileIndexesCount; i < length; ++i)
            {
                Hexagon.OffsetCoords offsetCoords = WorldPosition.GetHexagonOffsetFromTileIndex(deploymentArea.TileIndexes[i]);
                Presentation.WorldMapFeedbackProvider.SetDeploymentArea(offsetCoords, show, (uint)battleGroupPreview.EmpireIndex);
            }
        }

        /// <summary>
        /// The helper builds the presentation capture points from BattleCapturePoints and stores
        /// them in presentationCapturePoints.
        /// </summary>
        private void CreatePresentationCapturePoints()
        {
            PresentationBattleHelper.CreatePresentationCapturePoints(this.BattleCapturePoints, out this.presentationCapturePoints);
        }

        /// <summary>
        /// When showing, builds one asset request for FX capture points with the Ungarrisoned
        /// event, then refills it with each point's owner empire. Each point's battle-mask channel
        /// is set to render as DistantWorld, and the point is coloured by its owner. The loop
        /// indexes presentationCapturePoints by the BattleCapturePoints count, so both arrays must
        /// line up. When hiding, only the battle-mask channel is cleared, on each non-null point.
        /// </summary>
        private void DisplayCapturePoints(bool show)
        {
            int battleCapturePointsCount = this.BattleCapturePoints != null ? this.BattleCapturePoints.Length : 0;
            int presentationCapturePointsCount = this.presentationCapturePoints != null ? this.presentationCapturePoints.Length : 0;

            if (presentationCapturePointsCount <= 0)
            {
                return;
            }
            
            if (show)
            {
                AssetReferenceRepositoryRequest request = AssetReferenceRepositoryRequest.Create(ref PresentationBattle.CapturePointAssetReferenceDatabaseName);
                request.CapturePointType = PresentationEntityLevelBuildEnums.CapturePointType.FX;
                request.EventName = HgFxAnchorComponent.EventNameEnum.Ungarrisoned;

                for (int i = 0; i < battleCapturePointsCount; ++i)
                {
                    int empireIndex = this.BattleCapturePoints[i].OwnerEmpireIndex;
                    PresentationBattleHelper.FillEmpireInfosToRequest(empireIndex, ref request);

                    this.presentationCapturePoints[i].SetChannel((int)HgFxAnchorComponent.RenderModeEnum.DistantWorldBattleMask, ref request, HgFxAnchorComponent.RenderModeEnum.DistantWorld, false);
                    this.presentationCapturePoints[i].SetColor(true, empireIndex, HgFxAnchorComponent.EventNameEnum.Ungarrisoned);
                }
            }
            else
            {
                if (this.presentationCapturePoints != null)
                {
                    for (int i = 0; i < presentationCapturePointsCount; ++i)
                    {
                        this.presentationCapturePoints[i]?.ClearChannel((int)HgFxAnchorComponent.RenderModeEnum.DistantWorldBattleMask);
                    }
                }
            }
        }

        /// <summary>
        /// Clears both render channels on each capture point and destroys its game object. The
        /// array is then set to null, so later display and destroy calls do nothing until the
        /// points are created again.
        /// </summary>
        private void DestroyPresentationCapturePoints()
        {
            int presentationCapturePointsCount = this.presentationCapturePoints != null ? this.presentationCapturePoints.Length : 0;
            for (int i = 0; i < presentationCapturePointsCount; ++i)
            {
                this.presentationCapturePoints[i]?.ClearChannel((int)HgFxAnchorComponent.RenderModeEnum.DistantWorld);
                this.presentationCapturePoints[i]?.ClearChannel((int)HgFxAnchorComponent.RenderModeEnum.DistantWorldBattleMask);
                UnityEngine.Object.Destroy(this.presentationCapturePoints[i].gameObject);
            }

            this.presentationCapturePoints = null;
        }
    }
}
