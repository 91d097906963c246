/*
 * Debug panel that lists trade nodes from the trade node snapshot and marks each listed node's
 * tile on a terrain debug layer. Each draw runs a chain of readiness checks: runtime service,
 * loaded runtime, in-game state, started presentation, then visibility. It stops with a waiting
 * label at the first check that fails. Past those checks it binds a debug layer once, lets the
 * user start or stop the snapshot under the Presentation activation flag, and toggles whether that
 * layer is displayed. The node list and hexagon colouring run only on draws where the snapshot was
 * already enabled when the draw began.
 */
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_TradeNodeUtils : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
    private IRuntimeService runtimeService;

    /// <summary>
    /// Shared buffer for every node label; it is cleared before each line is built.
    /// </summary>
    private readonly StringBuilder workingStringBuilder = new();

    private Vector2 scrollPosition;

    /// <summary>
    /// Mirrors the highlight toggle so a change is detected and the layer is shown or cleared once
    /// per change.
    /// </summary>
    private bool highLightTradeNodes;

    private TerrainDebuggingService terrainDebuggingService;

    /// <summary>
    /// Handle returned by BindDebugLayer; meaningful only once terrainDebuggingService has been
    /// found.
    /// </summary>
    private int debugLayerID;

    protected override void OnDrawWindowClientArea(int instanceId)
    {
        base.OnDrawWindowClientArea(instanceId);
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.MinHeight(400));
        GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(expand: true));
        Draw();
        GUILayout.EndVertical();
        GUILayout.EndScrollView();
    }

    private void Draw()
    {
        if (this.runtimeService == null)
        {
            GUILayout.Label("Waiting for the runtime service...");
            // The lookup runs only during Layout events, so this label stays until a later Layout
            // pass finds the service.
            if (Event.current.type == EventType.Layout)
            {
                this.runtimeService = Services.GetService<IRuntimeService>();
            }

            return;
        }

        if (this.runtimeService.Runtime == null || !this.runtimeService.Runtime.HasBeenLoaded)
        {
            GUILayout.Label("Waiting for the runtime...");
            return;
        }

        if (this.runtimeService.Runtime.FiniteStateMachine.CurrentState == null)
        {
            GUILayout.Label("Waiting for the runtime...");
            return;
        }

        if (this.runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
        {
            GUILayout.Label("Waiting for the runtime state...");
            return;
        }

        if (!Presentation.Presentation.HasBeenStarted)
        {
            GUILayout.Label("Waiting for the presentation...");
            return;
        }

        if (!IsVisible)
        {
            return;
        }

        if (terrainDebuggingService == null)
        {
            terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
            if (terrainDebuggingService != null)
            {
                // The layer is bound once, keyed by this window's type name. While the service is
                // missing, the lookup is retried on each draw.
                debugLayerID = terrainDebuggingService.BindDebugLayer(GetType().ToString());
            }
        }

        bool enabled = Snapshots.TradeNodeSnapshot.Enabled;
        bool enableSnapshot = GUILayout.Toggle(enabled, "Enable Trade Node Snapshot");
        // enabled still holds the state from before the click. After turning the snapshot on, the
        // list first appears on the next draw. After turning it off, this draw still finishes
        // listing.
        if (enabled != enableSnapshot)
        {
            if (enableSnapshot)
            {
                Snapshots.TradeNodeSnapshot.Start(TradeNodeSnapshot.ActivationFlags.Presentation);
            }
            else
            {
                Snapshots.TradeNodeSnapshot.Stop(TradeNodeSnapshot.ActivationFlags.Presentation);
            }
        }

        if (!enabled)
        {
            return;
        }

        bool shouldHighlight = GUILayout.Toggle(highLightTradeNodes, "Highlight trade nodes");
        if (shouldHighlight != highLightTradeNodes)
        {
            highLightTradeNodes = shouldHighlight;
            if (shouldHighlight)
            {
                terrainDebuggingService?.DisplayDebugLayer(debugLayerID);
            }
            else
            {
                terrainDebuggingService?.ClearHexagons(debugLayerID);
            }
        }

        TradeNodeSnapshot.Data presentationData = Snapshots.TradeNodeSnapshot.PresentationData;
        int tradeNodeCount = presentationData.TradeNodes.Length;
        for (int i = 0; i < tradeNodeCount; i++)
        {
            ref TerritoryTradeNodeInfo tradeNode = ref presentationData.TradeNodes[i];
            // Nodes without any trade road are neither listed nor coloured.
            if (tradeNode.NumberOfTradeRoads >= 1)
            {
                this.workingStringBuilder.Clear();
                this.workingStringBuilder.Append($"Node {tradeNode.NodeIndex} - Territory {tradeNode.TerritoryIndex} - Number of trade roads {tradeNode.NumberOfTradeRoads} - Flags {tradeNode.Flags}");
                GUILayout.Label(this.workingStringBuilder.ToString());
                // Nodes whose Flags include the bit with value 4 are coloured at AirportTileIndex,
                // all others at CenterTileIndex. The colour is set whether or not highlighting is
                // on.
                int indice = (((uint)tradeNode.Flags & 4u) != 0) ? tradeNode.AirportTileIndex : tradeNode.CenterTileIndex;
                terrainDebuggingService?.SetHexagonColor(debugLayerID, indice, Color.yellow);
            }
        }
    }
}
