/*
 * Test component that, each frame, builds eight fake valid tiles on consecutive tile indices
 * starting at column 43, row 3, and picks the hex under the mouse through the terrain picking
 * service. When the hovered hex is one of those tiles, it fills its own content buffer with that
 * tile's gains through DistrictPlacementTileFeedback.FillFimsFeedbackToDisplay. It then hands the
 * buffer straight to an FxComponentFIMS renderer rather than to the presentation controller, and
 * only when the hover moves off a previously hovered hex.
 */
using System;

using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Fx;

using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    // Adding some monobehavior for testing
    public class DistrictPlacementTileFeedbackTester : MonoBehaviour
    {
        /// <summary>
        /// Column and row of the first fake tile, truncated to int before use.
        /// </summary>
        [NonSerialized] 
        private Vector2 columnRow = new Vector2(43.0f, 3.0f);
        /// <summary>
        /// Used here for FillFimsFeedbackToDisplay and UpdateStartTime only. Its own UpdateWith is
        /// not called.
        /// </summary>
        [NonSerialized]
        private DistrictPlacementTileFeedback districtPlacementFeedback = new DistrictPlacementTileFeedback(new StaticString("districtTester"), 5);
        /// <summary>
        /// Count of fake tiles, which take this many consecutive tile indices.
        /// </summary>
        [NonSerialized]
        private int validTileCount = 8;


        [NonSerialized]
        private DistrictPlacementEvaluation.ValidTile[] validTiles;
        [NonSerialized]
        private FxComponentFIMS.DistrictPlacementContent[] districtPlacementContent = new FxComponentFIMS.DistrictPlacementContent[50];
        /// <summary>
        /// Copied from Default, so its arrays are Default's own instances. Only TileIndex is used
        /// here, to notice when the hovered tile changes.
        /// </summary>
        [NonSerialized]
        private DistrictPlacementTileFeedback.SelectedTileFeedback selectedTileFeedback = DistrictPlacementTileFeedback.SelectedTileFeedback.Default;

        [NonSerialized]
        private ITerrainPickingService terrainPickingService;
        [NonSerialized]
        private Int32 renderContext;
        [NonSerialized]
        private FxComponentFIMS fimsRenderer;


        private void Start()
        {
            Debug.Log("District placement started");
            // Keeps a renderer that is already set, otherwise searches the parents. UpdateWith
            // later also tries the children.
            this.fimsRenderer = this.fimsRenderer ?? this.GetComponentInParent<FxComponentFIMS>();
        }

        private void Update()
        {
            this.DisplayFeedbacks();
        }

        /// <summary>
        /// Builds identical tiles whose tile indices increase by one from columnRow's tile. Each
        /// has industry going from 1 to 2 on the tile and six default synergies. Each also has two
        /// exploitation tiles, the NorthEast and East neighbours of the first tile, with money
        /// going from 1 to 2 and from 1 to 0.
        /// </summary>
        private DistrictPlacementEvaluation.ValidTile[] GenerateFeedbacks()
        {
            const Int32 synergyCount = 6;
            const Int32 exploitationTileCount = 2;
            WorldPosition worldPosition = new WorldPosition((Int32)this.columnRow.x, (Int32)this.columnRow.y);
            Int32 tileIndex = worldPosition.ToTileIndex();
            DistrictPlacementEvaluation.ExploitationTile[] exploitationTiles;
            DistrictPlacementEvaluation.ValidTile[] validTiles = new DistrictPlacementEvaluation.ValidTile[validTileCount];
            for (Int32 i = 0; i < this.validTileCount; i++)
            {
                validTiles[i].TileIndex =  tileIndex;
                validTiles[i].Resource = new StaticString("food");
                validTiles[i].OverallFims = new FimsInfo() { Food = 2 };
                validTiles[i].OverallGains = new FimsInfo() { Food = 2 };
                validTiles[i].PreviousFimsOnTile = new FimsInfo() { Industry = 1 };
                validTiles[i].FimsOnTile = new FimsInfo() { Industry = 2 };
                Int32 tileNortEastIndex = WorldPosition.GetTileIndexNeighbour(tileIndex, Cyrotor.Hexagon.Direction.NorthEast);
                Int32 tileEastIndex =  WorldPosition.GetTileIndexNeighbour(tileIndex, Cyrotor.Hexagon.Direction.East);
                exploitationTiles = new DistrictPlacementEvaluation.ExploitationTile[exploitationTileCount]
                {
 
                    new DistrictPlacementEvaluation.ExploitationTile()
                    {
                        TileIndex = tileNortEastIndex,
                        TerrainGains = new FimsInfo() { Money = 2 },
                        PreviousTerrainGains = new FimsInfo() { Money = 1 },
                        NewExploitedFIMS = FIMSFlags.All
                    },
                    new DistrictPlacementEvaluation.ExploitationTile()
                    {
                        TileIndex = tileEastIndex,
                        TerrainGains = new FimsInfo() { Money = 0 },
                        PreviousTerrainGains = new FimsInfo() { Money = 1 },
                        NewExploitedFIMS = FIMSFlags.All
                    }
                };
                validTiles[i].ExploitationTiles = exploitationTiles;
                validTiles[i].ExploitationTileCount = exploitationTileCount;
                validTiles[i].Synergies = new DistrictPlacementEvaluation.Synergy[synergyCount];
                // The consecutive indices are what UpdateWith's range test relies on.
                tileIndex++;
            }
            return validTiles;
        }

        private void DisplayFeedbacks()
        {
            // Looked up on each frame until found. Nothing is drawn before then.
            this.terrainPickingService = this.terrainPickingService ?? RenderContextAccess.GetInstance<ITerrainPickingService>(this.renderContext);
            if (this.districtPlacementFeedback != null && this.terrainPickingService != null)
            {
                // Rebuilt on every frame, so the fake data never carries state between frames.
                this.validTiles = GenerateFeedbacks();
                Vector2 mousePosition = UnityEngine.Input.mousePosition;
                Cyrotor.Hexagon.OffsetCoords offsetCoords = default(Cyrotor.Hexagon.OffsetCoords);
                // When the mouse is over no hex, nothing is updated and the previous buffer is
                // kept.
                if (this.terrainPickingService.ScreenPositionToHexagonOffsetCoords(mousePosition, ref offsetCoords))
                {
                    WorldPosition worldPosition = new WorldPosition(offsetCoords);
                    Int32 tileIndex = worldPosition.ToTileIndex();
                    this.UpdateWith(validTiles, this.validTileCount, tileIndex);
                }
            }
        }

        /// <summary>
        /// Here selectedTileIndex is a map tile index, not an array position as in
        /// DistrictPlacementTileFeedback.UpdateWith.
        /// </summary>
        private void UpdateWith(DistrictPlacementEvaluation.ValidTile[] validTiles, Int32 validTileCount, Int32 selectedTileIndex)
        {
            // Computed before TileIndex is overwritten below. It starts false because Default's
            // TileIndex is -1.
            Boolean deselect = this.selectedTileFeedback.TileIndex >= 0 && this.selectedTileFeedback.TileIndex != selectedTileIndex;

            WorldPosition worldPosition = new WorldPosition((Int32)this.columnRow.x, (Int32)this.columnRow.y);
            int validTileIndex = worldPosition.ToTileIndex();
            // With first tile index B, hovering B + 3 gives localIndex 3, while hovering B + 8
            // falls outside the range and clears the buffer.
            if (selectedTileIndex >= validTileIndex && selectedTileIndex < validTileIndex + validTileCount)
            {
                int localIndex = selectedTileIndex - validTileIndex;
                if (localIndex >= 0 && localIndex < validTileCount)
                {
                    ref var tile = ref validTiles[localIndex];
                    this.districtPlacementFeedback?.FillFimsFeedbackToDisplay(ref tile.FimsOnTile, ref tile.PreviousFimsOnTile, selectedTileIndex, 0, districtPlacementContent, out Int32 districtPlacementContentCount);
                    // Same 49 exploitation tile limit as the buffer of 50 slots allows, because
                    // slot 0 is the tile itself.
                    if(tile.ExploitationTileCount >= districtPlacementContent.Length)
                    {
                        Diagnostics.LogError("Tile as too many exploitation to feedback");
                        return;
                    }
                    for (int j = 0; j < tile.ExploitationTileCount; j++)
                    {
                        ref var exploitationTile = ref tile.ExploitationTiles[j];
                        if (exploitationTile.TerrainGains.IsEmpty && exploitationTile.PreviousTerrainGains.IsEmpty)
                            continue;
                        // Exploitation tile j goes to slot j + 1.
                        this.districtPlacementFeedback?.FillFimsFeedbackToDisplay(ref exploitationTile.TerrainGains, ref exploitationTile.PreviousTerrainGains, exploitationTile.TileIndex, j + 1, districtPlacementContent, out var count);
                    }
                }
            }
            else
            {
                Array.Clear(this.districtPlacementContent, 0, this.districtPlacementContent.Length);
            }
            // Recorded for every hovered hex, including ones that are not fake tiles.
            this.selectedTileFeedback.TileIndex = selectedTileIndex;
            this.fimsRenderer = this.fimsRenderer ?? this.GetComponentInChildren<FxComponentFIMS>();
            // Sends only when a previously hovered hex is left for another one, so the very first
            // hover sends nothing.
            if (districtPlacementContent != null & deselect)
            {
                // The time is cast to UInt32 first, so 12.7 seconds is stamped as 12.
                districtPlacementFeedback?.UpdateStartTime(districtPlacementContent, (float)(UInt32)Time.time);
                fimsRenderer?.SetDistrictPlacementContent(this.districtPlacementContent);
            }
                
        }
    }
}
