/*
 * Adds a TerrainDebuggingService extension that paints a tile area on a debug layer to show an
 * empire's deployment zone, or clears it. The styling comes from the battle report controller's
 * DebugTileColorData and the empire's secondary colour.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public static class TerrainDebuggingServiceExtension
    {
        public static void DisplayDeploymentPosition (this TerrainDebuggingService terrainDebuggingService, int debugLayerID, ref CustomTileIndexArea area, bool show, int empireIndex)
        {
            if (!show)
            {
                // Hiding only clears these tiles; the debug layer itself stays displayed.
                terrainDebuggingService.ClearHexagons(debugLayerID, area.TileIndexes, area.TileIndexesCount);
                return;
            }

            TileColorData tileColorData = Presentation.PresentationBattleReportController.DebugTileColorData;

            UnityEngine.Color color = GameUtils.GetEmpireColor(empireIndex, EmpireColor.Secondary, false);
            color.a = tileColorData.Alpha;

            TerrainDebuggingService.HexagonDebugData hexagonDebugData = TerrainDebuggingService.HexagonDebugData.DefaultValue;

            // The fill colour is set only when there is neither an inner border nor hatching.
            // Otherwise the tile shows coloured borders and hatching over the default base colour.
            if (tileColorData.InnerBorderWidth == 0 && tileColorData.HatchingWidth == 0)
            {
                hexagonDebugData.BaseColor = color;
            }

            hexagonDebugData.InnerBorderColor = color;
            hexagonDebugData.OuterBorderColor = color;
            hexagonDebugData.HatchingColor = color;

            hexagonDebugData.InnerBorderWidth = tileColorData.InnerBorderWidth;
            hexagonDebugData.HatchingOrientation = (uint)tileColorData.HatchingOrientation;
            hexagonDebugData.HatchingPattern = (uint)tileColorData.HatchingPattern;
            hexagonDebugData.HatchingScale = new Vector2(tileColorData.HatchingScale, tileColorData.HatchingScale);
            hexagonDebugData.HatchingWidth = new Vector2(tileColorData.HatchingWidth, tileColorData.HatchingWidth);
            terrainDebuggingService.SetHexagonsDebugData(debugLayerID, area.TileIndexes, area.TileIndexesCount, hexagonDebugData);

            terrainDebuggingService.DisplayDebugLayer(debugLayerID);
        }
    }
}
