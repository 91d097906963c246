/*
 * Turns per-tile exploration, visibility and detection bitmasks from the game snapshot into one
 * visibility value per tile in a GPU hex buffer, and answers tile queries for the local empire or
 * for a given empire. DoStart waits frame by frame for the hex buffer provider, subscribes to game
 * snapshot changes, registers the controller and precomputes a 16-bit value per VisibilityStatus.
 * When the snapshot's visibility frame, its fog flag or the local empire's exploration or
 * visibility bits differ, RefreshVisibility takes fresh local maps, adds vision from unfinished
 * battles, classifies each tile, applies the buffer unless a mask flag holds it back, and raises
 * every visibility event. An optional debug layer paints comparable state onto the terrain
 * debugging service.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;
using GPUType = Cyrotor.Mercury.Terrain.GPUType;
using GameCameraSequenceScope = Cyrotor.Mercury.Data.CameraSequenceScopeType;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationVisibilityController : PresentationController
    {
        [Range(0f, 1f)]
        public float ExplorationBorderWidth = 0.2f;

        public bool ExplorationFeedbacksUnexploredState = true;

        public bool ExplorationUseBorderColor = false;

        public Color ExplorationColor = Color.black;
        
        [Range(0f, 3f)]
        public int VisibilityHatchingPattern;

        [Range(0f, 1f)]
        public float VisibilityHatchingWidth = 0.7f;

        [Range(0f, 1f)]
        public float VisibilityHatchingScale = 0.08f;
        
        [Range(0f, 5f)]
        public int VisibilityHatchingOrientation = 4;

        [Range(0f, 1f)]
        public float TimemapRevealDurationFactor = 0.5f;

        public Color NotVisibleHatchingColor = Color.blue;

        public bool ShowVisibilityInDebugServices = false;

        /// <summary>
        /// When this is anything but None, RefreshVisibility still fills the write buffer but does
        /// not call ApplyVisibilityBuffer.
        /// </summary>
        internal VisibilityBufferFlags VisibilityBufferMask;

        /// <summary>
        /// -1 means no debug layer is bound; it is reset to -1 whenever the layer is released.
        /// </summary>
        private int debugLayerId = -1;

        /// <summary>
        /// The last VisibilityInfo.Frame handled, compared in the change handler so notifications
        /// that bring no new visibility frame are skipped.
        /// </summary>
        private int visibilityFrame = -1;

        private TerrainDebuggingService terrainDebuggingService;

        private ConstHexBufferProvider constHexBufferProvider;

        // cached visibility data from presentation to be able to access it faster 
        private int currentEmpireExplorationBits = 0;

        /// <summary>
        /// Bits of the local empire, copied from EmpireInfo in RefreshVisibility; a tile counts for
        /// that empire when a map entry ANDed with these bits is non-zero, so while they are 0 the
        /// local queries report nothing under fog.
        /// </summary>
        private int currentEmpireVisibilityBits = 0;

        private int currentEmpireDetectionBits = 0;

        // maps indicating in wich zones are certain events
        private bool isFogOfWarEnabled;

        /// <summary>
        /// Local per-tile maps, one int per tile; they stay null until the first refresh, which is
        /// why every query checks for null before indexing.
        /// </summary>
        private int[] visibilityMap;

        private int[] explorationMap;

        private int[] detectionMap;

        private int[] visibleByPatrol;

        /// <summary>
        /// One entry per map row, read at tileIndex / WorldWidth; with WorldWidth 80, tile 165
        /// reads row 2, and a bit here makes the whole row visible to the matching empire.
        /// </summary>
        private int[] visionPerRow;

        /// <summary>
        /// Indexed by the integer value of VisibilityStatus; DoStart fills it by casting 0..Count-1
        /// to the enum, so the enum values must run contiguously from 0.
        /// </summary>
        private uint[] visibilityPerStatus;

        public event Action VisibilityDataChanged;

        public event Action PresentationCollectibleVisibilityDataChanged;

        public event Action PresentationArmyVisibilityDataChanged;

        public event Action PresentationAirUnitVisibilityDataChanged;

        public event Action PresentationSquadronVisibilityDataChanged;

        public event Action PresentationBattleVisibilityDataChanged;

        public event Action PresentationBattleUnitVisibilityDataChanged;
        
        public event Action SettlementPinsSubsetVisibilityDataChanged;

        public event Action NaturalWonderPinsSubsetVisibilityDataChanged;

        public event Action CuriosityPinsSubsetVisibilityDataChanged;

        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();

            // wait for world initialization to occur
            while (this.constHexBufferProvider == null)
            {
                // Polled once per frame until the render context provides it; the subscription
                // below waits for this, so refreshes triggered by snapshot changes find the
                // provider set.
                this.constHexBufferProvider = RenderContextAccess.GetInstance<ConstHexBufferProvider>();
                if (this.constHexBufferProvider == null)
                {
                    yield return null;
                }
            }
            
            // Listen for presentation data changes
            Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;

            // Broadcast the presentation controller
            Presentation.PresentationVisibilityController = this;

            this.OnPresentationControllerStarted();

            Array visibilityStatuses = Enum.GetValues(typeof(VisibilityStatus));
            this.visibilityPerStatus = new uint[visibilityStatuses.Length];
            for (int visibilityStatus = 0; visibilityStatus < visibilityStatuses.Length; ++visibilityStatus)
            {
                // VisibilityStatusToInt gives 0..255, which is rescaled to 0..65535; 0 stays 0 and
                // 255 becomes 65535.
                float normalizeVisibility = (float)WorldMapProviderHelper.VisibilityStatusToInt((VisibilityStatus)visibilityStatus) / 255f;
                uint visibility = (uint)Mathf.Lerp(0f, 65535f, normalizeVisibility);
                this.visibilityPerStatus[(int)visibilityStatus] = visibility;
            }
        }

        public override IEnumerator DoShutdown()
        {
            Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;

            // Broadcast the presentation controller
            Presentation.PresentationVisibilityController = null;

            this.OnPresentationControllerShutdown();

            // The layer is unbound only if one was bound and the service is still known.
            if (this.debugLayerId != -1 && this.terrainDebuggingService != null)
            {
                this.terrainDebuggingService.UnbindDebugLayer(this.debugLayerId);
            }

            this.debugLayerId = -1;
            this.terrainDebuggingService = null;
            this.constHexBufferProvider = null;

            yield break;
        }

        /// <summary>
        /// similar as IsTileDiscovered in model, but for the local_empire only
        /// returns true if the tile is detected by the local empire if the fow is enables
        /// else returns true
        /// </summary>
        /// <param name="tileIndex"></param>
        /// <returns></returns>
        public bool IsTileDetected(int tileIndex)
        {
            // With fog off every tile counts as detected; with fog on, any tile before the first
            // refresh counts as undetected because the map is still null.
            return !Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled
                || (this.detectionMap != null && ((this.detectionMap[tileIndex] & this.currentEmpireDetectionBits) != 0));
        }

        /// <summary>
        /// similar as IsTileDiscovered in model
        /// returns true if the tile is detected by the empireIndex empire if the fow is enables
        /// else returns true
        /// </summary>
        /// <param name="tileIndex"></param>
        /// <returns></returns>
        public bool IsTileDetected(int tileIndex, int empireIndex)
        {
            // Uses the given empire's DetectionBits straight from the snapshot, but tests them
            // against the local detection map, which includes battle reveals.
            var gameData = Snapshots.GameSnapshot.PresentationData;
            ref EmpireInfo empireInfo = ref gameData.EmpireInfo[empireIndex];

            return !gameData.IsPresentationFogOfWarEnabled
                || (this.detectionMap != null && ((this.detectionMap[tileIndex] & empireInfo.DetectionBits) != 0));
        }

        public bool IsTileDetected(WorldPosition worldPosition)
        {
            return this.IsTileDetected(worldPosition.ToTileIndex());
        }

        /// <summary>
        /// Query the presentation visibility state of a tile.
        /// </summary>
        public bool IsTileVisible(int index)
        {
            // Row of the tile, so a row-wide vision bit can make it visible.
            int rowIndex = index / Snapshots.WorldSnapshot.PresentationData.WorldWidth;

            var gameData = Snapshots.GameSnapshot.PresentationData;
            // Visible under fog if any of three sources carries a local empire bit: the tile's own
            // entry, its patrol entry or its row's entry.
            return !gameData.IsPresentationFogOfWarEnabled
                || (this.visibilityMap != null && ((this.visibilityMap[index] & this.currentEmpireVisibilityBits) != 0))
                || (this.visibleByPatrol != null && ((this.visibleByPatrol[index] & this.currentEmpireVisibilityBits) != 0))
                || (this.visionPerRow != null && ((this.visionPerRow[rowIndex] & this.currentEmpireVisibilityBits) != 0));
        }

        public bool IsTileVisible(int tileIndex, int empireIndex)
        {
            var gameData = Snapshots.GameSnapshot.PresentationData;
            ref EmpireInfo empireInfo = ref gameData.EmpireInfo[empireIndex];
            int rowIndex = tileIndex / Snapshots.WorldSnapshot.PresentationData.WorldWidth;

            return !gameData.IsPresentationFogOfWarEnabled
                || (this.visibilityMap != null && ((this.visibilityMap[tileIndex] & empireInfo.VisibilityBits) != 0))
                || (this.visibleByPatrol != null && ((this.visibleByPatrol[tileIndex] & empireInfo.VisibilityBits) != 0))
                || (this.visionPerRow != null && ((this.visionPerRow[rowIndex] & empireInfo.VisibilityBits) != 0));
        }

        public bool IsTileVisible(WorldPosition worldPosition)
        {
            return this.IsTileVisible(worldPosition.ToTileIndex());
        }

        /// Query the presentation exploration state of a tile, to check visibility state of this part see IsTileVisible
        public bool IsTileExplored(int index)
        {
            return !Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled
                || (this.explorationMap != null && ((this.explorationMap[index] & this.currentEmpireExplorationBits) != 0));
        }

        public bool IsTileExplored(WorldPosition worldPosition)
        {
            return IsTileExplored(worldPosition.ToTileIndex());
        }
        
        internal void RefreshVisibility()
        {
            // An early return here or at the cutscene check leaves the cached empire bits
            // unchanged while the handler has already stored frame and fog, so a later
            // notification retries only if those bits differ or frame or fog change again.
            if (!Presentation.PresentationStartupController.AllowVisibilityUpdate)
                return;

            var gameData = Snapshots.GameSnapshot.PresentationData;
            if ((gameData.CameraSequenceScope & GameCameraSequenceScope.Local) != 0) // Cutscene in progress, we want to remain unspoiled
            {
                return;
            }

            int localEmpireIndex = gameData.LocalEmpireInfo.EmpireIndex;
            ref EmpireInfo empireInfo = ref gameData.EmpireInfo[localEmpireIndex];
            // These cached bits drive the single-argument queries, the debug painting and the tile
            // loop below.
            this.currentEmpireExplorationBits = empireInfo.ExplorationBits;
            this.currentEmpireVisibilityBits = empireInfo.VisibilityBits;
            this.currentEmpireDetectionBits = empireInfo.DetectionBits;

            // The debug layer reads the snapshot maps directly, so it shows neither battle reveals
            // nor detection.
            this.RefreshDebugVisibility();

            var visibilityBuffer = this.constHexBufferProvider.VisibilityBuffer;
            {
                // The local arrays are refreshed from the snapshot first; the battle loop then
                // adds bits to them, so reveals only affect the local arrays until the next
                // refresh.
                gameData.VisibilityInfo.ExplorationMap.CopyTo(ref this.explorationMap);
                gameData.VisibilityInfo.VisibilityMap.CopyTo(ref this.visibilityMap);
                gameData.VisibilityInfo.DetectionMap.CopyTo(ref this.detectionMap);
                gameData.VisibilityInfo.VisibleByPatrolMap.CopyTo(ref this.visibleByPatrol);
                gameData.VisibilityInfo.VisionPerRow.CopyTo(ref this.visionPerRow);

                var battles = Presentation.PresentationBattleReportController.Battles;
                {
                    var battleCount = battles.Count;
                    for (int battleIndex = 0; battleIndex < battleCount; ++battleIndex)
                    {
                        PresentationBattle battle = battles[battleIndex];

                        // Null battles and battles whose state is Finished or later in the enum
                        // add no vision.
                        if (battle == null || battle.CurrentBattleState >= PresentationBattleStatus.Finished)
                            continue;

                        if (battle.BattleVision != null)
                        {
                            for (int revealIndex = 0, revealCount = battle.BattleVision.Length; revealIndex < revealCount; revealIndex++)
                            {
                                ref BattleReportVision reveal = ref battle.BattleVision[revealIndex];
                                int tileIndex = reveal.TileIndex;
                                // OR merges the reveal with what is there: a tile holding 0b0001
                                // with a reveal of 0b0100 becomes 0b0101, so both empires see it
                                // while the battle runs; patrol and row maps are untouched.
                                this.explorationMap[tileIndex] |= reveal.ExplorationBits;
                                this.visibilityMap[tileIndex] |= reveal.VisibilityBits;
                                this.detectionMap[tileIndex] |= reveal.DetectionBits;
                            }
                        }
                    }
                }

                // The loop length comes from the exploration map, and every other map is indexed
                // by the same tile index, so they must be at least as long.
                int worldHexCount = this.explorationMap.Length;
                GPUType.VisibilityEntry[] visibilityMaskBuffer = visibilityBuffer.WriteContent;
                for (int tileIndex = 0; tileIndex < worldHexCount; ++tileIndex)
                {
                    int rowIndex = tileIndex / Snapshots.WorldSnapshot.PresentationData.WorldWidth;

                    var currentTileVisibility = (this.visibilityMap[tileIndex] & this.currentEmpireVisibilityBits) != 0
                        || (this.visibleByPatrol[tileIndex] & this.currentEmpireVisibilityBits) != 0
                        || (this.visionPerRow[rowIndex] & this.currentEmpireVisibilityBits) != 0;
                    var currentTileExploration = (this.explorationMap[tileIndex] & this.currentEmpireExplorationBits) != 0;

                    var currentTileDetection = (this.detectionMap[tileIndex] & this.currentEmpireDetectionBits) != 0;

                    // Priority runs visible, then explored, then detected: a tile that is explored
                    // and detected but not in sight becomes NotVisible, and a tile with none of
                    // the three stays Undiscovered.
                    var currentVisibilityStatus = VisibilityStatus.Undiscovered;
                    if (currentTileVisibility)
                    {
                        currentVisibilityStatus = VisibilityStatus.Visible;
                    }
                    else if (currentTileExploration)
                    {
                        currentVisibilityStatus = VisibilityStatus.NotVisible;
                    }
                    else if (currentTileDetection)
                    {
                        currentVisibilityStatus = VisibilityStatus.Detected;
                    }

                    var visibility = this.visibilityPerStatus[(int)currentVisibilityStatus];
                    // Written to the write side of the buffer; the GPU sees it only once
                    // ApplyVisibilityBuffer runs.
                    visibilityMaskBuffer[tileIndex].VisibilityMask = visibility;
                }
            }

            // With the Timemap flag set, the new content stays in the write buffer and is not
            // applied here.
            if (this.VisibilityBufferMask == VisibilityBufferFlags.None)
            {
                this.constHexBufferProvider.ApplyVisibilityBuffer();
            }

            // All events fire after every completed refresh, so listeners that query IsTileVisible
            // or similar methods read the updated arrays.
            this.VisibilityDataChanged?.Invoke();
            this.PresentationCollectibleVisibilityDataChanged?.Invoke();
            this.PresentationArmyVisibilityDataChanged?.Invoke();
            this.PresentationAirUnitVisibilityDataChanged?.Invoke();
            this.PresentationSquadronVisibilityDataChanged?.Invoke();
            this.PresentationBattleVisibilityDataChanged?.Invoke();
            this.PresentationBattleUnitVisibilityDataChanged?.Invoke();
            this.NaturalWonderPinsSubsetVisibilityDataChanged?.Invoke();
            this.SettlementPinsSubsetVisibilityDataChanged?.Invoke();
            this.CuriosityPinsSubsetVisibilityDataChanged?.Invoke();
        }

        /// <summary>
        /// When the debug toggle is off, it releases the layer and the service reference. When on,
        /// it fetches the service lazily, binds a layer named after this type once, then paints
        /// each tile. Tiles whose visibility, patrol and row entries carry no local exploration bit
        /// count as unexplored and get the exploration color as border or fill, or nothing if
        /// ExplorationFeedbacksUnexploredState is off. The other tiles get the reverse treatment,
        /// plus hatching when not in sight.
        /// </summary>
        private void RefreshDebugVisibility()
        {
            if (!this.ShowVisibilityInDebugServices)
            {
                if (this.terrainDebuggingService != null && this.debugLayerId != -1)
                {
                    this.terrainDebuggingService.UnbindDebugLayer(this.debugLayerId);
                    this.debugLayerId = -1;
                }

                this.terrainDebuggingService = null;
                return;
            }

            if (this.terrainDebuggingService == null)
            {
                this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
            }

            // With no service in the render context, painting is skipped for this refresh and the
            // fetch is retried on the next call.
            if (this.terrainDebuggingService == null)
            {
                return;
            }

            if (this.debugLayerId == -1)
            {
                this.debugLayerId = this.terrainDebuggingService != null ? this.terrainDebuggingService.BindDebugLayer(this.GetType().ToString()) : -1;
            }

            // Iterates over the snapshot map length, not the local copies.
            for (int tileIndex = 0; tileIndex < Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisibilityMap.Length; ++tileIndex)
            {
                int rowIndex = tileIndex / Snapshots.WorldSnapshot.PresentationData.WorldWidth;
                OffsetCoords offsetCoords = new WorldPosition(tileIndex).ToHexagonOffsetCoords();

                if ((Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisibilityMap[tileIndex] & this.currentEmpireExplorationBits) == 0
                    && (Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisibleByPatrolMap[tileIndex] & this.currentEmpireExplorationBits) == 0
                    && (Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisionPerRow[rowIndex] & this.currentEmpireExplorationBits) == 0)
                {
                    // When the unexplored state gets feedback, it is drawn as a border or a fill
                    // depending on ExplorationUseBorderColor.
                    if (this.ExplorationFeedbacksUnexploredState)
                    {
                        if (this.ExplorationUseBorderColor)
                        {
                            this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerId, offsetCoords, this.ExplorationColor);
                            this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerId, offsetCoords, this.ExplorationBorderWidth);
                            this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, offsetCoords, Color.clear);
                        }
                        else
                        {
                            this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerId, offsetCoords, Color.clear);
                            this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerId, offsetCoords, 0);
                            this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, offsetCoords, this.ExplorationColor);
                        }
                    }
                    else
                    {
                        this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerId, offsetCoords, Color.clear);
                        this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerId, offsetCoords, 0);
                        this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, offsetCoords, Color.clear);
                    }
                }
                else
                {
                    // Explored feedbacks
                    if (this.ExplorationFeedbacksUnexploredState)
                    {
                        this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerId, offsetCoords, Color.clear);
                        this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerId, offsetCoords, 0);
                        this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, offsetCoords, Color.clear);
                    }
                    else if (this.ExplorationUseBorderColor)
                    {
                        this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerId, offsetCoords, this.ExplorationColor);
                        this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerId, offsetCoords, this.ExplorationBorderWidth);
                        this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, offsetCoords, Color.clear);
                    }
                    else
                    {
                        this.terrainDebuggingService.SetHexagonBorderColor(this.debugLayerId, offsetCoords, Color.clear);
                        this.terrainDebuggingService.SetHexagonBorderWidth(this.debugLayerId, offsetCoords, 0);
                        this.terrainDebuggingService.SetHexagonColor(this.debugLayerId, offsetCoords, this.ExplorationColor);
                    }

                    // Is Visibile area
                    if ((Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisibilityMap[tileIndex] & this.currentEmpireVisibilityBits) == 0
                        && (Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisibleByPatrolMap[tileIndex] & this.currentEmpireVisibilityBits) == 0
                        && (Snapshots.GameSnapshot.PresentationData.VisibilityInfo.VisionPerRow[rowIndex] & this.currentEmpireVisibilityBits) == 0)
                    {
                        // Visibility feedbacks
                        this.terrainDebuggingService.SetHexagonHatchingPattern(this.debugLayerId, offsetCoords, this.VisibilityHatchingPattern);
                        this.terrainDebuggingService.SetHexagonHatchingColor(this.debugLayerId, offsetCoords, this.NotVisibleHatchingColor);
                        this.terrainDebuggingService.SetHexagonHatchingScale(this.debugLayerId, offsetCoords, this.VisibilityHatchingScale);
                        this.terrainDebuggingService.SetHexagonHatchingWidth(this.debugLayerId, offsetCoords, this.VisibilityHatchingWidth);
                        this.terrainDebuggingService.SetHexagonHatchingOrientation(this.debugLayerId, offsetCoords, this.VisibilityHatchingOrientation);
                    }
                    else
                    {
                        // A zero width hides the hatching on visible tiles, while the pattern,
                        // color, scale and orientation set earlier stay in place.
                        this.terrainDebuggingService.SetHexagonHatchingWidth(this.debugLayerId, offsetCoords, 0);
                    }
                }
            }
        }

        /// <summary>
        /// A refresh runs only if the visibility frame, the fog flag, or the local empire's
        /// exploration or visibility bits differ from the last handled values; a change to
        /// detection bits alone does not trigger one.
        /// </summary>
        private void GameSnapshot_PresentationDataChanged()
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            EmpireInfo empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex];
            if (Snapshots.GameSnapshot.PresentationData.VisibilityInfo.Frame != this.visibilityFrame
                || Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled != this.isFogOfWarEnabled
                || empireInfo.ExplorationBits != this.currentEmpireExplorationBits
                || empireInfo.VisibilityBits != this.currentEmpireVisibilityBits)
            {
                this.visibilityFrame = Snapshots.GameSnapshot.PresentationData.VisibilityInfo.Frame;
                this.isFogOfWarEnabled = Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled;
                this.RefreshVisibility();
            }
        }

        /// <summary>
        /// Flag values for VisibilityBufferMask; Timemap is bit 2, value 4.
        /// </summary>
        [Flags]
        internal enum VisibilityBufferFlags : uint
        {
            None = 0,
            Timemap = 1 << 2,
        }
    }
}
