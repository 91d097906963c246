/*
 * Draws a debug overlay window that lists the current empire's available trade roads and lets the
 * user post sandbox orders. Each redraw reads the trade-available, game and resource presentation
 * data. For each trade road that is not blockaded, it shows the deposit, the failure flags, the
 * land-path destination and cost, and a create button. The button appears only when the trade road
 * has no failure flags. Clicking a button posts an order to SandboxManager; the window never
 * changes the game data directly.
 */
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Presentation;
using static Cyrotor.Mercury.UI.Utils;
using Cyrotor.Framework.Overlay;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Trade : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Unity's immediate-mode GUI redraws the window on every event, so the scroll offset has
        /// to be kept in a field between calls.
        /// </summary>
        private Vector2 scrollPosition;

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;
            // The button returns true only on the event where it is clicked, so each click posts
            // one order.
            if (GUILayout.Button("Unlock all resources", new GUILayoutOption[0]))
            {
                SandboxManager.PostOrder(new OrderForceUnlockResourceTechnology
                {
                    ResourceType = (ResourceType)32,
                });
            }
            // The client area has a fixed height of 500, and the table scrolls inside it.
            using (new GUILayout.VerticalScope("Widget.ClientArea", new GUILayoutOption[]
            {
                GUILayout.Height(500f)
            }))
            {
                // If the trade snapshot is null, nothing is drawn inside the client area.
                if (Snapshots.TradeSnapshot != null)
                {
                    // This must stay paired with EndScrollView inside the same branch, or the GUI
                    // layout groups become unbalanced.
                    scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                    using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
                    {
                        GUILayout.Label(" ");
                        GUILayout.Label("Deposit", new GUILayoutOption[] { GUILayout.Width(130f) });
                        GUILayout.Label(" | ");
                        GUILayout.Label("Failures", new GUILayoutOption[] { GUILayout.Width(100f) });
                        GUILayout.Label(" | ");
                        GUILayout.Label("Destination", new GUILayoutOption[] { GUILayout.Width(100f) });
                        GUILayout.Label(" | ");
                        GUILayout.Label("Action", new GUILayoutOption[] { GUILayout.Width(90f) });
                    }
                    TradeAvailableSnapshot.Data tradeAvailableData = Snapshots.TradeAvailableSnapshot.PresentationData;
                    // The row label is the array index i, so filtered rows leave gaps: if entry 1
                    // is blockaded, the rows read 0, 2, 3 and so on.
                    for (int i = 0; i < tradeAvailableData.CurrentEmpireAvailableTradeRoad.Length; i++)
                    {
                        ref AvailableTradeRoadInfo info = ref tradeAvailableData.CurrentEmpireAvailableTradeRoad[i];
                        // HasFlag skips an entry whenever Blockaded is set, even when other flags
                        // are set along with it.
                        if (!info.FailureFlags.HasFlag(TradeFailureFlags.Blockaded))
                        {
                            // The resource enum value is used directly as an index into the
                            // resource definitions array.
                            ResourceDefinition resource = Presentation.Presentation.PresentationUIController.ResourcesDefinition[(int)info.Resource];
                            UIMapper resourceView = DataUtils.GetUIMapper(resource.Name);
                            string resourceTitle = TextUtils.Localize(resourceView.Title, false);
                            using (new GUILayout.HorizontalScope(new GUILayoutOption[0]))
                            {
                                GUILayout.Label(i.ToString());
                                GUILayout.Label(resourceTitle + " at " + new WorldPosition(info.TileIndex).ToString(), new GUILayoutOption[] { GUILayout.Width(130f) });
                                GUILayout.Label(" | ");
                                GUILayout.Label(info.FailureFlags.ToString(), new GUILayoutOption[] { GUILayout.Width(100f) });
                                GUILayout.Label(" | ");
                                // These defaults remain when the land path is empty, so the cell
                                // shows "invalid (0 money)".
                                string destinationName = "invalid";
                                FixedPoint tradeInfo = 0;
                                // Only the land path type is read, and it is taken by ref so the
                                // struct is not copied.
                                ref AvailableTradeRoadPathInfo path = ref info.AvailableTradeRoadPathInfoPerPathType[(int)TradeRoadPathTypes.Land];
                                if (path.Path.Count > 0)
                                {
                                    tradeInfo = path.TotalCost;
                                    // The destination is the territory of the last step on the
                                    // path.
                                    int endTerritoryIndex = path[path.Path.Count - 1].TerritoryIndex;
                                    TerritoryInfo endTerritory = Snapshots.GameSnapshot.PresentationData.TerritoryInfo[endTerritoryIndex];
                                    int destinationIndex;
                                    // The settlement name is used only when the territory is owned
                                    // by a city and its settlement index is found. Otherwise the
                                    // cost is still shown, but the name stays "invalid".
                                    if (endTerritory.IsOwnedByCity && Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(endTerritory.SettlementGUID, out destinationIndex))
                                    {
                                        SettlementInfo destination = Snapshots.GameSnapshot.PresentationData.SettlementInfo[destinationIndex];
                                        destinationName = destination.EntityName.ToString();
                                    }
                                }
                                GUILayout.Label(destinationName + " (" + tradeInfo + " money)", new GUILayoutOption[] { GUILayout.Width(90f) });
                                GUILayout.Label(" | ");

                                // Trade creation is offered only when the failure flags are
                                // exactly None; any other flag shows a label in place of the
                                // button.
                                if (info.FailureFlags == TradeFailureFlags.None)
                                {
                                    if (GUILayout.Button("Create trade", new GUILayoutOption[] { GUILayout.Width(90f) }))
                                    {
                                        // The order carries the deposit index cast to short, and
                                        // it uses the same land path type as the path shown in
                                        // this row.
                                        SandboxManager.PostOrder(new OrderCreateTradeRoad
                                        {
                                            DepositIndex = (short)info.DepositIndex,
                                            TradeRoadPathType = TradeRoadPathTypes.Land,
                                        });
                                    }
                                }
                                else
                                {
                                    GUILayout.Label("Cannot create trade", new GUILayoutOption[] { GUILayout.Width(90f) });
                                }
                            }
                        }
                    }
                    GUILayout.EndScrollView();
                }
            }
        }
    }
}
