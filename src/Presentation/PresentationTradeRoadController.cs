/*
 * Draws trade roads as world-space lines with steps, built from the trade snapshot (existing
 * roads) and the trade-available snapshot (possible roads for the current empire). DoStart waits
 * for the settings asset, a line visualizer and the camera service. It then builds the style
 * lookup, registers a pre-cull callback, waits for both snapshots and subscribes to their change
 * events. On each snapshot change, OnTradeSnapshotPresentationDataChanged rebuilds the Lines and
 * Steps arrays: one line per existing road first, then PathTypeCount consecutive lines per
 * available road. The ChangeTradeRoadVisibility overloads store a display mode and selection, then
 * toggle line visibility using that same index layout, and DoShutdown undoes the registrations.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Presentation controller that owns the trade road visualizer; it publishes itself through
    /// Presentation.PresentationTradeRoadController only once DoStart has finished setting up.
    /// </summary>
    public class PresentationTradeRoadController : PresentationController
    {
        #region Types

        /// <summary>
        /// Maps each style's criteria to its position in the style array given to the visualizer,
        /// so a looked-up value can be used directly as a line or step style index. A duplicate
        /// criteria keeps the last index. The settings must define PlayerExported, Destroyed, Idle,
        /// Available and Reached, because the dictionary indexer throws on a missing key.
        /// </summary>
        [System.NonSerialized]
        Dictionary<TradeRoadSettings.TradeRoadStyle.StyleCriteria, int> tradeRoadStyleCriteriaToStyleIndex = null;
        /// <summary>
        /// Asset id of the trade road settings, resolved in DoStart through
        /// AssetDatabase.TryLoadAsset.
        /// </summary>
        [UnityEngine.SerializeField]
        [FakeAssetReference(typeof(TradeRoadSettings))]
        Guid tradeRoadSettings = TradeRoadSettings.InstanceGuid;

        /// <summary>
        /// Display modes read by IsTradeRoadVisible and IsAvailableTradeRoadVisible; only
        /// SelectedExtractor can show available roads.
        /// </summary>
        public enum TradeRoadDisplayType : int
        {
            /// <summary>
            /// No trade road is drawn
            /// </summary>
            None = 0,
            /// <summary>
            /// All trade roads for the local empire are drawn
            /// </summary>
            AllLocalEmpire = 1,
            /// <summary>
            /// All trade roads for the local empire to a specific extractor.
            /// </summary>
            SelectedExtractor = 2,
            /// <summary>
            /// Display the trade routes the local empire is importing from the selected empire
            /// </summary>
            ImportsFromSelectedEmpire = 3,
            /// <summary>
            /// Display the trade routes the local empire is exporting towards the selected empire.
            /// </summary>
            ExportsToSelectedEmpire = 4,
        }

        #endregion

        #region Fields

        /// <summary>
        /// Kept across retries of the dependency loop, so the asset is loaded only once it first
        /// succeeds.
        /// </summary>
        [System.NonSerialized]
        TradeRoadSettings loadedTradeRoadSettings = null;
        /// <summary>
        /// Settings revision last applied; OnPreCullEvent compares it with the asset's current
        /// revision to detect edits.
        /// </summary>
        [System.NonSerialized]
        int tradeRoadSettingsRevisionIndex;
        /// <summary>
        /// Defaults to None (value 0), so no line is shown until a ChangeTradeRoadVisibility
        /// overload sets another mode.
        /// </summary>
        PresentationTradeRoadController.TradeRoadDisplayType tradeDisplayType;
        /// <summary>
        /// Refreshed from the game snapshot at the start of every rebuild, before any visibility
        /// test uses it.
        /// </summary>
        int localEmpireIndex = 0;
        /// <summary>
        /// Set to -1 by the overloads that take no empire.
        /// </summary>
        int selectedEmpireIndex;
        /// <summary>
        /// Set to -1 by the overloads that take no extractor tile; only the SelectedExtractor tests
        /// read it.
        /// </summary>
        int selectedExtractorTileIndex;
        /// <summary>
        /// Holds the Lines and Steps arrays and their used counts; created in DoStart and released
        /// in DoShutdown.
        /// </summary>
        [System.NonSerialized]
        WorldSpaceLinesWithSteps worldSpaceLinesWithSteps = null;
        /// <summary>
        /// Used for the pre-cull registration; taken from render context 0.
        /// </summary>
        [System.NonSerialized]
        CameraGraphicService cameraGraphicService;
        #endregion

        /// <summary>
        /// Clears both selections to -1 so none left from an earlier call affects the new mode,
        /// then reapplies visibility with the default path type.
        /// </summary>
        public void ChangeTradeRoadVisibility(TradeRoadDisplayType tradeDisplayType)
        {
            this.tradeDisplayType = tradeDisplayType;
            this.selectedEmpireIndex = -1;
            this.selectedExtractorTileIndex = -1;
            UpdateRoadVisibility();
        }

        /// <summary>
        /// Keeps the chosen empire but clears the extractor selection, as needed by the imports and
        /// exports modes.
        /// </summary>
        public void ChangeTradeRoadVisibility(TradeRoadDisplayType tradeDisplayType, int selectedEmpire)
        {
            this.tradeDisplayType = tradeDisplayType;
            this.selectedEmpireIndex = selectedEmpire;
            this.selectedExtractorTileIndex = -1;
            UpdateRoadVisibility();
        }

        /// <summary>
        /// The owner empire is stored as the selected empire; the SelectedExtractor test accepts
        /// roads in either direction between it and the local empire.
        /// </summary>
        public void ChangeTradeRoadVisibility(TradeRoadDisplayType tradeDisplayType, int ownerEmpire, int extractorTileIndex)
        {
            this.tradeDisplayType = tradeDisplayType;
            this.selectedExtractorTileIndex = extractorTileIndex;
            this.selectedEmpireIndex = ownerEmpire;
            UpdateRoadVisibility();
        }

        /// <summary>
        /// Leaves mode and selection unchanged and only selects which path type line of each
        /// available road may show. The path type is not stored. A later rebuild sets every
        /// available line with steps from IsAvailableTradeRoadVisible alone.
        /// </summary>
        public void ChangeTradeRoadVisibility(TradeRoadPathTypes tradeRoadPathTypes)
        {
            UpdateRoadVisibility(tradeRoadPathTypes);
        }

        #region Implementation of IEnumerator

        /// <summary>
        /// Coroutine that retries dependency resolution once per frame, then loads styles. The
        /// order of the later steps matters: the first rebuild needs the style map and visualizer,
        /// and the instance is published only after that rebuild.
        /// </summary>
        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();

            // The loop repeats until settings, visualizer and camera service all report resolved
            // dependencies.
            bool dependenciesResolved = false;
            int resolveDependenciesCount = 0;
            while (dependenciesResolved == false)
            {
                ++resolveDependenciesCount;

                // Check dependencies
                this.loadedTradeRoadSettings = this.loadedTradeRoadSettings != null ? this.loadedTradeRoadSettings : AssetDatabase.TryLoadAsset<TradeRoadSettings>(this.tradeRoadSettings, null);
                // Stays false while the asset is not loaded, so the next pass tries the load
                // again.
                bool tradeRoadSettingsDependenciesResolved = this.loadedTradeRoadSettings != null && this.loadedTradeRoadSettings.DependenciesResolved();

                // A fresh visualizer is created on every pass, so one made in an unresolved pass
                // is dropped; the null check that follows is always true.
                this.worldSpaceLinesWithSteps = new();
                bool worldSpaceLinesWithStepsDependenciesResolved = this.worldSpaceLinesWithSteps != null && this.worldSpaceLinesWithSteps.DependenciesResolved();

                // The ?? keeps a service found on an earlier pass.
                this.cameraGraphicService = this.cameraGraphicService ?? RenderContextAccess.GetInstance<CameraGraphicService>(0);
                bool cameraGraphicServiceDependenciesResolved = this.cameraGraphicService != null && this.cameraGraphicService.DependenciesResolved();
                // Each flag is already computed, so all three are available for the diagnostic
                // message below.
                dependenciesResolved = tradeRoadSettingsDependenciesResolved & worldSpaceLinesWithStepsDependenciesResolved & cameraGraphicServiceDependenciesResolved;

                if (dependenciesResolved == false)
                {
                    // Logs once every 100 failed passes: at counts 100, 200, 300 and so on, but
                    // not at 150.
                    if (resolveDependenciesCount >= 100 && (resolveDependenciesCount % 100) == 0)
                    {
                        Diagnostics.Log("Unable to resolve {0} dependencies for {1} frames. tradeRoadSettings [{2}], worldSpaceLinesWithSteps [{3}] cameraGraphicService [{4}]",
                            this.GetType(),
                            resolveDependenciesCount,
                            tradeRoadSettingsDependenciesResolved ? "Ok" : "NOK",
                            worldSpaceLinesWithStepsDependenciesResolved ? "Ok" : "NOK",
                            cameraGraphicServiceDependenciesResolved ? "Ok" : "NOK"
                        );
                    }
                    // Waits one frame before retrying.
                    yield return null;
                }
            }

            // Loading Trade road styles.
            var tradeRoadStyles = this.loadedTradeRoadSettings.GetStyles();
            // A null style array gives zero styles; any later criteria lookup then throws.
            int stylesCount = tradeRoadStyles != null ? tradeRoadStyles.Length : 0;
            // The dictionary value and the position in lineStyles are the same index, which keeps
            // style lookups consistent with what the visualizer loaded.
            this.tradeRoadStyleCriteriaToStyleIndex = new();
            WorldSpaceLineRenderer.Style[] lineStyles = new WorldSpaceLineRenderer.Style[stylesCount];
            for (int styleIndex = 0; styleIndex < stylesCount; styleIndex++)
            {
                this.tradeRoadStyleCriteriaToStyleIndex[tradeRoadStyles[styleIndex].Criteria] = styleIndex;
                lineStyles[styleIndex] = tradeRoadStyles[styleIndex].LineStyle;
            }

            // The visualizer receives the styles together with the show and hide animation
            // durations.
            this.worldSpaceLinesWithSteps.Load(
                lineStyles,
                this.loadedTradeRoadSettings.ShowAnimationDuration,
                this.loadedTradeRoadSettings.HideAnimationDuration
            );
            this.worldSpaceLinesWithSteps.Curve = this.loadedTradeRoadSettings.Curve;
            this.worldSpaceLinesWithSteps.CurveSubdivision = this.loadedTradeRoadSettings.CurveSubdivision;
            // Records the revision just applied so the first pre-cull call does not redo this
            // setup.
            this.tradeRoadSettingsRevisionIndex = this.loadedTradeRoadSettings.RevisionIndex;

            // Registered before the snapshot wait, so settings edits are picked up even while
            // waiting.
            this.cameraGraphicService.RegisterPreCullEvent(OnPreCullEvent, 0.0f, this);

            // Polls each frame until both snapshots exist, since rebuilds read both.
            while (Snapshots.TradeSnapshot == null || Snapshots.TradeAvailableSnapshot == null)
                yield return null;

            // Both snapshots share one handler because the line layout depends on the lengths of
            // both.
            Snapshots.TradeSnapshot.PresentationDataChanged += OnTradeSnapshotPresentationDataChanged; 
            Snapshots.TradeAvailableSnapshot.PresentationDataChanged += OnTradeSnapshotPresentationDataChanged;

            // Builds lines once now, since no change event may fire right away.
            OnTradeSnapshotPresentationDataChanged();

            // Published only after the first rebuild, so callers of ChangeTradeRoadVisibility find
            // lines in place.
            Presentation.PresentationTradeRoadController = this;

            this.OnPresentationControllerStarted();
        }

        /// <summary>
        /// Reverses DoStart: unpublishes first, then unregisters the pre-cull callback, unloads the
        /// visualizer, drops the style map and unsubscribes from both snapshots, all in one frame.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            // Clear the reference to this PresentationTradeRoadController instance, which is about to be destroyed
            Presentation.PresentationTradeRoadController = null;
            this.OnPresentationControllerShutdown();

            // Unregister all events possibly left pending
            if (this.cameraGraphicService != null)
            {
                // Passes the same callback and owner that were used to register it.
                this.cameraGraphicService.UnregisterPreCullEvent(OnPreCullEvent, this);
            }
            this.cameraGraphicService = null;

            // Unloaded before the reference is dropped so the visualizer can release what it
            // holds.
            this.worldSpaceLinesWithSteps.Unload();
            this.worldSpaceLinesWithSteps = null;

            this.tradeRoadStyleCriteriaToStyleIndex.Clear();
            this.tradeRoadStyleCriteriaToStyleIndex = null;

            // Removes the handler added in DoStart so the snapshots no longer call into this
            // instance.
            Snapshots.TradeSnapshot.PresentationDataChanged -= OnTradeSnapshotPresentationDataChanged;
            Snapshots.TradeAvailableSnapshot.PresentationDataChanged -= OnTradeSnapshotPresentationDataChanged;

            yield break;
        }

        #endregion

        #region Private and protected methods

        private void UpdateRoadVisibility(TradeRoadPathTypes tradeRoadPathTypes = TradeRoadPathTypes.None)
        {
            TradeSnapshot.Data tradeSnapshot = Snapshots.TradeSnapshot.PresentationData;
            TradeAvailableSnapshot.Data tradeAvailableSnapshot = Snapshots.TradeAvailableSnapshot.PresentationData;

            // The number of existing roads is also the first line index of the available roads.
            int currentTradeRoadLinesOffset = tradeSnapshot.TradeRoads.Length;

            // None hides every line in both ranges and returns early.
            if (tradeDisplayType == TradeRoadDisplayType.None)
            {
                for (int currentTradeRoadIndex = 0; currentTradeRoadIndex < currentTradeRoadLinesOffset; ++currentTradeRoadIndex)
                {
                    this.worldSpaceLinesWithSteps.SetLineVisibility(currentTradeRoadIndex, false);
                }

                // Covers every path type line of every available road.
                int availableTradeRoadLineCount = tradeAvailableSnapshot.CurrentEmpireAvailableTradeRoad.Length * (int)TradeRoadPathTypes.PathTypeCount;
                for (int availableTradeRoadIndex = 0; availableTradeRoadIndex < availableTradeRoadLineCount; availableTradeRoadIndex++)
                {
                    int availableTradeRoadLineIndex = currentTradeRoadLinesOffset + availableTradeRoadIndex;
                    // Stops at the visualizer's LinesCount, which comes from the last rebuild and
                    // may be smaller if the snapshot has since grown.
                    if (availableTradeRoadLineIndex >= this.worldSpaceLinesWithSteps.LinesCount)
                        break;
                    this.worldSpaceLinesWithSteps.SetLineVisibility(availableTradeRoadLineIndex, false);
                }

                return;
            }

            // Entries with a negative pool index stay hidden, matching how the rebuild treats
            // them.
            for (int currentTradeRoadIndex = 0; currentTradeRoadIndex < currentTradeRoadLinesOffset; ++currentTradeRoadIndex)
            {
                bool isVisible = false;
                ref TradeRoadInfo tradeRoadInfo = ref tradeSnapshot.TradeRoads.Data[currentTradeRoadIndex];

                if (tradeRoadInfo.PoolAllocationIndex >= 0)
                {
                    isVisible = IsTradeRoadVisible(ref tradeRoadInfo);
                }

                this.worldSpaceLinesWithSteps.SetLineVisibility(currentTradeRoadIndex, isVisible);
            }

            int tradeRoadPathTypeCount = (int)TradeRoadPathTypes.PathTypeCount;
            int availableTradeRoadLineCountVisibilityPass = tradeAvailableSnapshot.CurrentEmpireAvailableTradeRoad.Length;
            for (int availableTradeRoadIndex = 0; availableTradeRoadIndex < availableTradeRoadLineCountVisibilityPass; availableTradeRoadIndex++)
            {
                // The first line of this available road's block; the path type index is added to
                // it below.
                int availableTradeRoadLineIndex = currentTradeRoadLinesOffset + availableTradeRoadIndex * tradeRoadPathTypeCount;
                // Same LinesCount bound as in the None branch; only the block's first line is
                // checked against it.
                if (availableTradeRoadLineIndex >= this.worldSpaceLinesWithSteps.LinesCount)
                    break;

                ref AvailableTradeRoadInfo availableTradeRoadInfo = ref tradeAvailableSnapshot.CurrentEmpireAvailableTradeRoad[availableTradeRoadIndex];
                bool isVisible = IsAvailableTradeRoadVisible(ref availableTradeRoadInfo);

                for (int tradePathTypeIndex = 0; tradePathTypeIndex < tradeRoadPathTypeCount; ++tradePathTypeIndex)
                {
                    // Within a visible road, only the line for the requested path type is shown
                    // and every other path type line is hidden.
                    if ((isVisible == true) && (tradePathTypeIndex == (int)tradeRoadPathTypes))
                    {
                        this.worldSpaceLinesWithSteps.SetLineVisibility(availableTradeRoadLineIndex + tradePathTypeIndex, isVisible);
                    } 
    		        else
                    {
                        this.worldSpaceLinesWithSteps.SetLineVisibility(availableTradeRoadLineIndex + tradePathTypeIndex, false);
                    }
                }
            }
        }

        /// <summary>
        /// Decides visibility of an existing road from its origin and destination empires. For
        /// example, with a local empire of 0 and a selected empire of 2, a road from 2 to 0 shows
        /// under ImportsFromSelectedEmpire but not under ExportsToSelectedEmpire.
        /// </summary>
        private bool IsTradeRoadVisible(ref TradeRoadInfo tradeRoadInfo)
        {
            int originOwner = tradeRoadInfo.OriginEmpireIndex;
            int destOwner = tradeRoadInfo.DestinationEmpireIndex;

            switch (tradeDisplayType)
            {
                    case TradeRoadDisplayType.AllLocalEmpire: 
                        // Roads arriving at or leaving the local empire are shown.
                        return (destOwner == localEmpireIndex) || (originOwner == localEmpireIndex);

                case TradeRoadDisplayType.ImportsFromSelectedEmpire:
                    return (destOwner == localEmpireIndex) && (originOwner == selectedEmpireIndex);

                case TradeRoadDisplayType.ExportsToSelectedEmpire:
                    return (destOwner == selectedEmpireIndex) && (originOwner == localEmpireIndex);

                case TradeRoadDisplayType.SelectedExtractor:
                    // SelectedExtractor needs the road's resource tile to match the selected tile
                    // and the road to link the local and selected empires in either direction.
                    bool visible = tradeRoadInfo.ResourceTileIndex == selectedExtractorTileIndex;
                    bool empireIndexTest = (destOwner == localEmpireIndex && originOwner == selectedEmpireIndex) ||
					    (destOwner == selectedEmpireIndex && originOwner == localEmpireIndex);
                    return  visible && empireIndexTest;

                case TradeRoadDisplayType.None:
                default:
                    return false;
            }
        }

        /// <summary>
        /// The buyer is the origin and the deposit owner is the destination. Available roads show
        /// only in SelectedExtractor mode, for the selected tile, between the two empires in either
        /// direction, and only when no failure flag is set.
        /// </summary>
        private bool IsAvailableTradeRoadVisible(ref AvailableTradeRoadInfo availableTradeRoadInfo)
        {
            int originOwner = availableTradeRoadInfo.BuyerIndex;
            int destOwner = availableTradeRoadInfo.DepositOwnerIndex;

            if (tradeDisplayType == TradeRoadDisplayType.SelectedExtractor)
            {
                bool extractorTile = availableTradeRoadInfo.TileIndex == selectedExtractorTileIndex;
                bool empireIndexTest = (destOwner == localEmpireIndex && originOwner == selectedEmpireIndex) ||
				    (destOwner == selectedEmpireIndex && originOwner == localEmpireIndex);
                bool hasFailureFlags = (availableTradeRoadInfo.FailureFlags != AvailableTradeRoadFailureFlags.None);
                return  (extractorTile & empireIndexTest) && !hasFailureFlags;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds all lines and steps from the current snapshots, then calls Apply. It runs on
        /// start, on each change of either snapshot, and after a settings revision change.
        /// </summary>
        private void OnTradeSnapshotPresentationDataChanged()
        {
            GameSnapshot.Data gameSnapshot = Snapshots.GameSnapshot.PresentationData;
            // Updated first because the visibility tests and the empire color lookup below both
            // use it.
            this.localEmpireIndex = gameSnapshot.LocalEmpireInfo.EmpireIndex;

            TradeSnapshot.Data tradeSnapshot = Snapshots.TradeSnapshot.PresentationData;
            TradeAvailableSnapshot.Data tradeAvailableSnapshot = Snapshots.TradeAvailableSnapshot.PresentationData;

            int currentTradeRoadLinesCount = tradeSnapshot.TradeRoads.Length;
            int availableTradeRoadLinesCount = tradeAvailableSnapshot.CurrentEmpireAvailableTradeRoad.Length;
            const int tradeRoadPathTypesCount = (int)TradeRoadPathTypes.PathTypeCount;

            // Resize the Lines array of the visualizer, then update its LinesCount property
            int requiredTotalTradeRoadLinesCount = currentTradeRoadLinesCount + availableTradeRoadLinesCount * tradeRoadPathTypesCount;
            // Both arrays only grow; LinesCount and StepsCount tell the visualizer how much of
            // each to use. For example, 4 existing roads and 3 available roads with a
            // PathTypeCount of 2 need 4 + 3 * 2 = 10 lines.
            int currentTotalTradeRoadLinesCount = this.worldSpaceLinesWithSteps.Lines != null ? this.worldSpaceLinesWithSteps.Lines.Length : 0;
            if (currentTotalTradeRoadLinesCount < requiredTotalTradeRoadLinesCount)
            {
                System.Array.Resize(ref this.worldSpaceLinesWithSteps.Lines, requiredTotalTradeRoadLinesCount);
            }
            this.worldSpaceLinesWithSteps.LinesCount = requiredTotalTradeRoadLinesCount;

            // Setup each line for current trade roads
            int currentTradeRoadStepCount = 0;
            for (int currentTradeRoadIndex = 0; currentTradeRoadIndex < currentTradeRoadLinesCount; ++currentTradeRoadIndex)
            {
                ref TradeRoadInfo tradeRoadInfo = ref tradeSnapshot.TradeRoads.Data[currentTradeRoadIndex];
                // An invalid entry still takes its slot, with clear colors and hidden flags, so
                // line indices keep matching snapshot indices.
                if (tradeRoadInfo.PoolAllocationIndex < 0)
                {
                    // Hide currently invalid entry, which might reappear later
                    this.worldSpaceLinesWithSteps.Lines[currentTradeRoadIndex] = new WorldSpaceLinesWithSteps.Line(0, UnityEngine.Color.clear, UnityEngine.Color.clear, false, false);
                    continue;
                }

                // Only valid roads add to the step total. The step loop below reads that many
                // entries from the start of TradeRoadSteps and uses each step's own TradeRoadIndex
                // as its line.
                currentTradeRoadStepCount += tradeRoadInfo.PathCount;
                bool isVisible = IsTradeRoadVisible(ref tradeRoadInfo);

                // Select the display based on the type
                TradeRoadSettings.TradeRoadStyle.StyleCriteria criteria = TradeRoadSettings.TradeRoadStyle.StyleCriteria.PlayerExported;
                // The style defaults to PlayerExported; Destroyed and Idle statuses override it.
                if (tradeRoadInfo.TradeRoadStatus == TradeRoadStatus.Destroyed)
                    criteria = TradeRoadSettings.TradeRoadStyle.StyleCriteria.Destroyed;
                else if (tradeRoadInfo.TradeRoadStatus == TradeRoadStatus.Idle)
                    criteria = TradeRoadSettings.TradeRoadStyle.StyleCriteria.Idle;
                // Throws KeyNotFoundException if the settings have no style for the chosen
                // criteria.
                int styleIndex = this.tradeRoadStyleCriteriaToStyleIndex[criteria];
                // Existing roads use plain white colors, so their look comes from the style alone;
                // available roads take the local empire's colors instead.
                var line = new WorldSpaceLinesWithSteps.Line(
                    styleIndex,
                    new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f),
                    new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f),
                    isVisible,
                    isVisible
                );
                this.worldSpaceLinesWithSteps.Lines[currentTradeRoadIndex] = line;
            }

            // Setup each line for available trade roads
            int availableTradeRoadStepCount = 0;
            // EmpireInfo is indexed by the local empire index read above.
            UnityEngine.Color localEmpirePrimaryColor = gameSnapshot.EmpireInfo[this.localEmpireIndex].PrimaryColor;
            UnityEngine.Color localEmpireSecondaryColor = gameSnapshot.EmpireInfo[this.localEmpireIndex].SecondaryColor;
            for (int availableTradeRoadIndex = 0; availableTradeRoadIndex < availableTradeRoadLinesCount; availableTradeRoadIndex++)
            {
                ref AvailableTradeRoadInfo availableTradeRoadInfo = ref tradeAvailableSnapshot.CurrentEmpireAvailableTradeRoad[availableTradeRoadIndex];
                bool isVisible = IsAvailableTradeRoadVisible(ref availableTradeRoadInfo);

                // Every available road line uses the Available style.
                int availableTradeRoadStyleIndex = this.tradeRoadStyleCriteriaToStyleIndex[TradeRoadSettings.TradeRoadStyle.StyleCriteria.Available];

                // Line index is after the current trade roads, but also index-shifted for each available trade road
                int availableTradeRoadLineIndex = currentTradeRoadLinesCount + availableTradeRoadIndex * tradeRoadPathTypesCount;

                // A path type with no steps gets no line and adds no steps; its slot is left as it
                // was.
                int stepCount = 0;
				for (int tradePathTypeIndex = 0; tradePathTypeIndex < tradeRoadPathTypesCount; ++tradePathTypeIndex)
				{
					stepCount = availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType[tradePathTypeIndex].Path.Count;
                    if (stepCount <= 0)
                        continue;
                    
                    var line = new WorldSpaceLinesWithSteps.Line(
                        availableTradeRoadStyleIndex,
                        localEmpirePrimaryColor,
                        localEmpireSecondaryColor,
                        isVisible,
                        isVisible
                    );

                    this.worldSpaceLinesWithSteps.Lines[availableTradeRoadLineIndex + tradePathTypeIndex] = line;
                    // Counts only path types that produced a line, which matches the step loop
                    // below.
                    availableTradeRoadStepCount += stepCount;
				}
            }

            // Resize the Steps array of the visualizer, then update its StepsCount property
            int steps = currentTradeRoadStepCount + availableTradeRoadStepCount;
            // Grows only, like the Lines array, and StepsCount marks the part in use.
            int currentTotalTradeRoadStepsCount = this.worldSpaceLinesWithSteps.Steps != null ? this.worldSpaceLinesWithSteps.Steps.Length : 0;
            if (currentTotalTradeRoadStepsCount < steps)
            {
                System.Array.Resize(ref this.worldSpaceLinesWithSteps.Steps, steps);
            }
            this.worldSpaceLinesWithSteps.StepsCount = steps;

            // Every step gets a zero normal.
            UnityEngine.Vector3 normal = UnityEngine.Vector3.zero;
            bool isBreak = false;
            // Every step, for both existing and available roads, uses the Reached style index.
            uint stepStyleIndex = (uint)this.tradeRoadStyleCriteriaToStyleIndex[TradeRoadSettings.TradeRoadStyle.StyleCriteria.Reached];

            // Setup each step for current trade roads
            if (currentTradeRoadStepCount > 0)
            {
                // The first step is written outside the loop because later steps compare their
                // type with the step before them.
                ref TradeRoadStep tradeRoadStep = ref tradeSnapshot.TradeRoadSteps[0];
                UnityEngine.Vector3 position = new WorldPosition(tradeRoadStep.TileIndex).ToVector3NoCyclicity();
                // A lone first step is marked as a break when it is a TransitionBegin.
                isBreak = tradeRoadStep.StepType == TradeRoadStepType.TransitionBegin;
                this.worldSpaceLinesWithSteps.Steps[0] = new WorldSpaceLinesWithSteps.Step(position, normal, tradeRoadStep.TradeRoadIndex, 1.0f, isBreak, stepStyleIndex);

                TradeRoadStepType previousStepType = tradeRoadStep.StepType;
                for (int stepIndex = 1; stepIndex < currentTradeRoadStepCount; ++stepIndex)
                {
                    tradeRoadStep = ref tradeSnapshot.TradeRoadSteps[stepIndex];
                    position = new WorldPosition(tradeRoadStep.TileIndex).ToVector3NoCyclicity();
                    // Later steps are marked as a break only when a TransitionEnd directly follows
                    // a TransitionBegin, and the mark goes on the TransitionEnd step.
                    isBreak = (previousStepType == TradeRoadStepType.TransitionBegin && tradeRoadStep.StepType == TradeRoadStepType.TransitionEnd);
                    this.worldSpaceLinesWithSteps.Steps[stepIndex] = new WorldSpaceLinesWithSteps.Step(position, normal, tradeRoadStep.TradeRoadIndex, 1.0f, isBreak, stepStyleIndex);
                    previousStepType = tradeRoadStep.StepType;
                }
            }

            // Setup each step for available trade roads
            if (availableTradeRoadStepCount > 0)
            {
                // Steps of available roads are appended right after all steps of existing roads.
                int stepIndex = currentTradeRoadStepCount;
                
                for (int availableTradeRoadIndex = 0; availableTradeRoadIndex < availableTradeRoadLinesCount; availableTradeRoadIndex++)
                {
                    // Line index is after the current trade roads, but also index-shifted for each available trade road
                    int availableTradeRoadLineIndex = currentTradeRoadLinesCount + availableTradeRoadIndex * tradeRoadPathTypesCount;

                    ref AvailableTradeRoadInfo availableTradeRoadInfo = ref tradeAvailableSnapshot.CurrentEmpireAvailableTradeRoad[availableTradeRoadIndex];

                    for (int tradePathTypeIndex = 0; tradePathTypeIndex < tradeRoadPathTypesCount; ++tradePathTypeIndex)
                    {
                        ref readonly TradeRoadPathInfo pathInfo = ref availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType[tradePathTypeIndex].Path;
                        int stepCount = pathInfo.Count;
                        if (stepCount <= 0)
                            continue;

                        // We need to manually write the first entry for each available trade road, since we're not iterating in the code as above
                        ref TradeRoadStep availableTradeRoadStep = ref pathInfo.Steps[0];
                        UnityEngine.Vector3 position = new WorldPosition(availableTradeRoadStep.TileIndex).ToVector3NoCyclicity();
                        isBreak = availableTradeRoadStep.StepType == TradeRoadStepType.TransitionBegin;

						// The step refers to the line of this available trade road for this path type
						int tradeRoadIndexWithOffset = availableTradeRoadLineIndex + tradePathTypeIndex;

						this.worldSpaceLinesWithSteps.Steps[stepIndex] = new WorldSpaceLinesWithSteps.Step(position, UnityEngine.Vector3.zero, tradeRoadIndexWithOffset, 1.0f, isBreak, stepStyleIndex);
						// stepIndex is shared across all roads and path types; the total it
						// reaches equals availableTradeRoadStepCount because both skip the same
						// empty paths.
						++stepIndex;

						TradeRoadStepType previousStepType = availableTradeRoadStep.StepType;

						// Now, fill the rest of the steps for each available trade road
						for (int pathTypeStepIndex = 1; pathTypeStepIndex < stepCount; ++pathTypeStepIndex)
						{
							availableTradeRoadStep = ref pathInfo.Steps[pathTypeStepIndex];
							position = new WorldPosition(availableTradeRoadStep.TileIndex).ToVector3NoCyclicity();
							isBreak = (previousStepType == TradeRoadStepType.TransitionBegin && availableTradeRoadStep.StepType == TradeRoadStepType.TransitionEnd);
							this.worldSpaceLinesWithSteps.Steps[stepIndex] = new WorldSpaceLinesWithSteps.Step(position, UnityEngine.Vector3.zero, tradeRoadIndexWithOffset, 1.0f, isBreak, stepStyleIndex);
							++stepIndex;
							previousStepType = availableTradeRoadStep.StepType;
						}
					}
                }
            }
            // Hands the filled arrays to the visualizer.
            this.worldSpaceLinesWithSteps.Apply();
        }

        /// <summary>
        /// Runs before each camera cull and does nothing unless the settings asset's revision has
        /// changed since it was last applied.
        /// </summary>
        private void OnPreCullEvent(UnityEngine.Camera camera)
        {
            // If the settings settings revision has changes, we might need to reload the whole dependency and update some settings
            if (this.tradeRoadSettingsRevisionIndex != this.loadedTradeRoadSettings.RevisionIndex)
            {
                // Set data
                this.tradeRoadSettingsRevisionIndex = this.loadedTradeRoadSettings.RevisionIndex;
                this.worldSpaceLinesWithSteps.ShowAnimationDuration = this.loadedTradeRoadSettings.ShowAnimationDuration;
                this.worldSpaceLinesWithSteps.HideAnimationDuration = this.loadedTradeRoadSettings.HideAnimationDuration;
                this.worldSpaceLinesWithSteps.Curve = this.loadedTradeRoadSettings.Curve;
                this.worldSpaceLinesWithSteps.CurveSubdivision = this.loadedTradeRoadSettings.CurveSubdivision;

                // Loading Trade road styles.
                TradeRoadSettings.TradeRoadStyle[] tradeRoadStyles = this.loadedTradeRoadSettings.GetStyles();
                int stylesCount = tradeRoadStyles != null ? tradeRoadStyles.Length : 0;
                // Replaces the dictionary instead of clearing it, rebuilt in the same way as in
                // DoStart.
                this.tradeRoadStyleCriteriaToStyleIndex = new();
                WorldSpaceLineRenderer.Style[] lineStyles = new WorldSpaceLineRenderer.Style[stylesCount];
                for (int styleIndex = 0; styleIndex < stylesCount; styleIndex++)
                {
                    this.tradeRoadStyleCriteriaToStyleIndex[tradeRoadStyles[styleIndex].Criteria] = styleIndex;
                    lineStyles[styleIndex] = tradeRoadStyles[styleIndex].LineStyle;
                }
                // Styles are pushed before the rebuild, so the style indices written into new
                // lines refer to the new style array.
                this.worldSpaceLinesWithSteps.UpdateStyles(lineStyles);

                // Rebuild the trade road lines to apply new settings
                OnTradeSnapshotPresentationDataChanged();
            }
        }

        #endregion
    }
}
