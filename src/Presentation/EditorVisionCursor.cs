/*
 * Editor cursor that sets or clears the exploration of tiles for one empire. It collects tile
 * indices inside a circle of Radius around the cursor and sends them as a single
 * EditorOrderSetExploration. A left click stamps one circle at once. Holding the middle button
 * collects tiles along the cursor's path until the button is released. A terrain debug layer
 * previews the circle and the collected tiles, and is redrawn on moves and whenever the snapshot's
 * visibility frame changes. Activate must run before Radius changes or moves, because the debug
 * layer and its service are bound there.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
    public class EditorVisionCursor : Cursor
    {
        public int EmpireIndex
        {
            get => this.empireIndex;

            // Changing the target empire cancels an edit in progress without sending it. The
            // collected tiles were checked against the old empire's bit.
            set
            {
                this.empireIndex = value;

                if (this.isEditing)
                {
                    this.StopEditing(sendOrder: false);
                }
            }
        }

        public bool SetExploration
        {
            get => this.setExploration;

            // Switching between set and unset also drops the pending tiles, because their validity
            // depends on the direction.
            set
            {
                this.setExploration = value;

                if (this.isEditing)
                {
                    this.StopEditing(sendOrder: false);
                }
            }
        }

        public int Radius
        {
            get => this.radius;

            set
            {
                this.radius = value;

                // The service is non-null only between Activate and Deactivate, so a radius set
                // while inactive is stored without drawing.
                if (this.terrainDebuggingService != null)
                {
                    this.UpdateTerrainDebugLayer();
                }
            }
        }

        public override void Activate(SimulationEntityGUID unused)
        {
            IMouseCursorService mouseCursorService = Services.GetService<IMouseCursorService>();

            if (mouseCursorService != null)
            {
                mouseCursorService.AddKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.EditorCursor);
            }

            this.terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>(0);
            this.terrainDebugLayerId = this.terrainDebuggingService.BindDebugLayer("EditorVisionCursor");

            Snapshots.GameSnapshot.PresentationDataChanged += this.OnGameSnapshotPresentationDataChanged;

            // Recording the current frame here means the first data-change event for the same
            // frame does not trigger a redundant redraw.
            this.visibilityFrame = Snapshots.GameSnapshot.PresentationData.VisibilityInfo.Frame;

            this.UpdateTerrainDebugLayer();

            base.Activate(unused);
        }


        public override void Deactivate()
        {
            // The edit is cancelled while the layer is still bound, because StopEditing redraws
            // through the service when it is non-null.
            if (this.isEditing)
            {
                this.StopEditing(sendOrder: false);
            }

            Snapshots.GameSnapshot.PresentationDataChanged -= this.OnGameSnapshotPresentationDataChanged;

            this.visibilityFrame = -1;

            this.terrainDebuggingService.UnbindDebugLayer(this.terrainDebugLayerId);
            this.terrainDebuggingService = null;
            this.terrainDebugLayerId = -1;

            IMouseCursorService mouseCursorService = Services.GetService<IMouseCursorService>();

            if (mouseCursorService != null)
            {
                mouseCursorService.RemoveKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.EditorCursor);
            }

            base.Deactivate();

        }

        public override void Back()
        {
            Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
        }

        public override void OnClick(MouseButton mouseButton)
        {
            if (mouseButton == MouseButton.Left)
            {
                // Start then stop in one go collects exactly one circle around the cursor and
                // posts it immediately, if any tile qualified.
                this.StartEditing();
                this.StopEditing(sendOrder: true);
            }
            else
            {
                base.OnClick(mouseButton);
            }
        }

        public override void OnDown(MouseButton mouseButton)
        {
            // Middle button down opens a drag edit. A second press while editing does not reset
            // the collected tiles.
            if (mouseButton == MouseButton.Middle)
            {
                if (!this.isEditing)
                {
                    this.StartEditing();
                }
            }
            else
            {
                base.OnDown(mouseButton);
            }
        }

        public override void OnUp(MouseButton mouseButton)
        {
            switch (mouseButton)
            {
                case MouseButton.Middle:
                {
                    if (!this.isEditing)
                    {
                        return;
                    }

                    // With nothing collected the edit is closed without posting an order.
                    if (this.tileIndexesToSet.Count == 0)
                    {
                        this.StopEditing(sendOrder: false);
                        return;
                    }

                    // Posts the tiles collected during the drag. The zero-count case above closes
                    // the edit without sending an order.
                    this.StopEditing(sendOrder: true);
                    break;
                }
                default:
                {
                    base.OnUp(mouseButton);
                    break;
                }
            }
        }

        public override void OnPositionChanged(WorldPosition newPosition, WorldPosition lastPosition)
        {
            base.OnPositionChanged(newPosition, lastPosition);

            int centerTileIndex = newPosition.ToTileIndex();

            if (this.isEditing)
            {
                // While dragging, each new centre adds its circle. Tiles already collected are
                // rejected by the validity check, so the list grows without duplicates.
                this.ProcessTileIndex(centerTileIndex);
            }

            // Update debug layer display
            this.UpdateTerrainDebugLayer();
        }

        protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.Camera, SimulationEntityGUID.Zero);
        }

        private void StartEditing()
        {
            this.isEditing = true;

            // The circle at the position where editing begins is collected at once, so even a
            // press without movement yields tiles.
            int centerTileIndex = this.worldPosition.ToTileIndex();
            this.ProcessTileIndex(centerTileIndex);
            this.UpdateTerrainDebugLayer();
        }

        private void StopEditing(bool sendOrder)
        {
            // The tile list is copied to an array for the order, because it is cleared right
            // after.
            if (sendOrder && this.tileIndexesToSet.Count > 0)
            {
                var order = new EditorOrderSetExploration
                {
                    EmpireIndex = this.empireIndex,
                    TileIndexes = this.tileIndexesToSet.ToArray(),
                    Set = this.setExploration
                };

                Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(order);
            }

            this.isEditing = false;
            this.tileIndexesToSet.Clear();

            // Update debug layer display (might have been cancelled, so not within sendOrder)
            if (this.terrainDebuggingService != null)
            {
                this.UpdateTerrainDebugLayer();
            }
        }

        private void ProcessTileIndex(int centerTileIndex)
        {
            // A negative index means the cursor is off the map, and nothing is collected.
            if (centerTileIndex < 0)
            {
                return;
            }

            int workingTileIndexCount = 0;
            // Fills the shared scratch array, passed by reference, with the circle's tile indices
            // and sets the count actually written.
            CircleTileIndexArea.FillWorldPositions(centerTileIndex, this.Radius, ref this.workingTileIndexes, ref workingTileIndexCount);

            for (int i = 0; i < workingTileIndexCount; ++i)
            {
                int tileIndex = this.workingTileIndexes[i];
                if (this.IsTileValidToSetExploration(tileIndex))
                {
                    this.tileIndexesToSet.Add(tileIndex);
                }
            }
        }

        private void UpdateTerrainDebugLayer()
        {
            this.terrainDebuggingService.ClearHexagons(this.terrainDebugLayerId);

            int centerTileIndex = this.worldPosition.ToTileIndex();

            // The candidate circle is drawn only when the centre index is above zero. The
            // collected tiles below are drawn in every case.
            if (centerTileIndex > 0)
            {
                int workingTileIndexCount = 0;
                CircleTileIndexArea.FillWorldPositions(centerTileIndex, this.Radius, ref this.workingTileIndexes, ref workingTileIndexCount);

                for (int i = 0; i < workingTileIndexCount; ++i)
                {
                    int tileIndex = this.workingTileIndexes[i];

                    // Green marks a tile that would be added, and red marks one that would not.
                    // Tiles already collected fail the duplicate check and are painted red here,
                    // then overwritten by the pass below.
                    UnityEngine.Color color = this.IsTileValidToSetExploration(tileIndex)
                        ? new UnityEngine.Color(0f, 1f, 0f, 0.5f)
                        : new UnityEngine.Color(1f, 0f, 0f, 0.5f);

                    OffsetCoords offsetCoords = new WorldPosition(tileIndex).ToHexagonOffsetCoords();
                    this.terrainDebuggingService.SetHexagonColor(this.terrainDebugLayerId, offsetCoords, color);
                }
            }

            // Display tiles to unset separately to reflect if any tile is outside of range
            int workingTileToSetIndexCount = this.tileIndexesToSet.Count;
            // Collected tiles are painted after the circle, so their colour wins. Yellow-green
            // means the tile is within Radius of the current centre, and yellow means outside it;
            // for example, with Radius 2 a tile 3 steps away shows yellow.
            for (int i = 0; i < workingTileToSetIndexCount; ++i)
            {
                int tileIndex = this.tileIndexesToSet[i];

                UnityEngine.Color color = WorldPosition.GetTileIndexDistance(centerTileIndex, tileIndex) <= this.Radius
                    ? new UnityEngine.Color(0.5f, 1f, 0f, 0.5f)
                    : new UnityEngine.Color(1f, 1f, 0f, 0.5f);

                OffsetCoords offsetCoords = new WorldPosition(tileIndex).ToHexagonOffsetCoords();
                this.terrainDebuggingService.SetHexagonColor(this.terrainDebugLayerId, offsetCoords, color);
            }

            this.terrainDebuggingService.DisplayDebugLayer(this.terrainDebugLayerId);
        }

        private bool IsTileValidToSetExploration(int tileIndex)
        {
            ref readonly VisibilityInfo visibilityInfo = ref Snapshots.GameSnapshot.PresentationData.VisibilityInfo;
            // Each empire owns one bit in the exploration and visibility maps; for example, empire
            // index 3 tests mask 8.
            int empireBit = 1 << this.empireIndex;
            int explorationMap = visibilityInfo.ExplorationMap[tileIndex];
            // Rejects tiles already in the requested state: an explored tile when setting, or an
            // unexplored tile when clearing.
            if (((explorationMap & empireBit) != 0) == this.setExploration)
            {
                return false;
            }

            if (!this.setExploration && ((visibilityInfo.VisibilityMap[tileIndex] & empireBit) != 0))
            {
                // Can't unset a tile that is currently visible
                return false;
            }

            // The duplicate check keeps each tile index at most once in the pending list.
            if (this.tileIndexesToSet.Contains(tileIndex))
            {
                return false;
            }

            return true;
        }

        private void OnGameSnapshotPresentationDataChanged()
        {
            int frame = Snapshots.GameSnapshot.PresentationData.VisibilityInfo.Frame;
            // Only a change of visibility frame forces a redraw. Other presentation data changes
            // leave the preview untouched.
            if (frame != this.visibilityFrame)
            {
                this.visibilityFrame = frame;
                this.UpdateTerrainDebugLayer();
            }
        }

        /// <summary>
        /// Pending tile indices for the current edit, in collection order, kept unique by the
        /// validity check.
        /// </summary>
        private List<int> tileIndexesToSet = new List<int>();
        private int terrainDebugLayerId = -1;
        /// <summary>
        /// Holds -1 while the cursor is inactive, and otherwise the last visibility frame drawn.
        /// </summary>
        private int visibilityFrame = -1;
        /// <summary>
        /// Scratch buffer of initial size 64, shared by collection and preview. It is passed by
        /// reference, so the fill call can replace it.
        /// </summary>
        private int[] workingTileIndexes = new int[64];

        private int empireIndex;
        private bool setExploration;
        private int radius;

        private bool isEditing;

        private TerrainDebuggingService terrainDebuggingService;
    }
}
