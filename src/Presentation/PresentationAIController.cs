/*
 * Draws AI debugging overlays onto a terrain hex-grid debug layer. DoStart waits frame by frame
 * for the TerrainDebuggingService, binds the "DebugAI" layer, loads the diplomatic state colors
 * and then registers the controller on Presentation; DoShutdown undoes this. OnLateUpdate redraws
 * only when DebugControl.UpdatePresentationDebugger is set. It clears the layer, runs the Show
 * method picked by DebugControl.WantedDebugger, overlays the highlighted battle action, displays
 * the layer and clears the flag. The Show methods read either world snapshots (World, Game,
 * Battle) or JSON request results held on DebugControl, and turn their values into hexagon colors,
 * borders, hatching and numeric labels on the shared layerId.
 */
using System;
using System.Collections;
using System.Linq;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury;
using Cyrotor.Mercury.AI;
using Cyrotor.Mercury.AI.Battle;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop.AI.Data;
using Cyrotor.Mercury.Interop.AI.Entities;
using Cyrotor.Mercury.Interop.AI.Snapshots;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Newtonsoft.Json.Linq;
using UnityEngine;
using DiplomaticEmbassy = Cyrotor.Mercury.Interop.AI.Data.DiplomaticEmbassy;
using Settlement = Cyrotor.Mercury.Interop.AI.Entities.Settlement;
using Territory = Cyrotor.Mercury.Interop.AI.Entities.Territory;
using Tile = Cyrotor.Mercury.Interop.AI.Data.Tile;
using TileInfo = Cyrotor.Mercury.Interop.TileInfo;

namespace Cyrotor.Mercury.Presentation
{
    using Game = Cyrotor.Mercury.Interop.AI.Snapshots.Game;
    /// <summary>
    /// Overrides the coroutine start and shutdown hooks and the late-update hook of
    /// PresentationController; every drawing call goes through terrainDebuggingService on layerId.
    /// </summary>
    public class PresentationAIController : PresentationController
    {
        /// <summary>
        /// Kept out of serialization because it is looked up at runtime. DoStart sets it and
        /// DoShutdown clears it, and OnLateUpdate treats null as "not ready".
        /// </summary>
        [NonSerialized]
        private TerrainDebuggingService terrainDebuggingService;

        /// <summary>
        /// Filled from the database in DoStart and set to null in DoShutdown. ComputeDiplomacyColor
        /// scans it to turn a relation's state id into a color, so that method must not run outside
        /// this window.
        /// </summary>
        private AIDiplomaticStateConfiguration[] diplomaticStateConfiguration;

        /// <summary>
        /// Picks one color for a territory JSON entry according to
        /// DebugControl.WantedTerritoryAnalysis. Score analyses read territory[key]["Value"] as a
        /// float and bucket it through GetMotivationColor, FIMS analyses delegate to
        /// ComputeFimsColor with the matching GainType, and army counts map to the red channel.
        /// Analysis types without a case, such as LandmassDistance, return Color.clear. Example: an
        /// ExpansionScore of 0.7 falls in GetMotivationColor's band above 0.6.
        /// </summary>
        private static Color ComputeTerritoryColor(JToken territory)
        {
            // Stays clear for unhandled analysis types and for Exploration when no matching tag is
            // found.
            Color color = Color.clear;
            switch (DebugControl.WantedTerritoryAnalysis)
            {
                case DebugControl.TerritoryAnalysisType.MilitaryFims:
                    color = ComputeFimsColor(territory, GainType.Military);
                    break;
                case DebugControl.TerritoryAnalysisType.EconomyFims:
                    color = ComputeFimsColor(territory, GainType.Economy);
                    break;
                case DebugControl.TerritoryAnalysisType.PolitricFims:
                    color = ComputeFimsColor(territory, GainType.Politric);
                    break;
                case DebugControl.TerritoryAnalysisType.HappinessFims:
                    color = ComputeFimsColor(territory, GainType.Happiness);
                    break;
                case DebugControl.TerritoryAnalysisType.Expansion:
                    color = GetMotivationColor(territory["ExpansionScore"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.Exploration:
                    // Tags are scanned in order, and only the first Exploration tag whose level is
                    // not "None" decides the color. Low, Medium and High reuse the colors
                    // GetMotivationColor gives above 0.4, above 0.6 and from 0.8.
                    for (int i = 0; i < territory["TerritoryTags"].Count(); i++)
                    {
                        string tagType = territory["TerritoryTags"][i]["Type"].ToString();
                        string tagLevel = territory["TerritoryTags"][i]["Level"].ToString();
                        // Skips every tag unless its type is "Exploration" and its level is
                        // something other than "None".
                        if (!(tagType == "Exploration") || !(tagLevel != "None"))
                        {
                            continue;
                        }
                        if (tagLevel == "Low")
                        {
                            return new Color(0.13f, 0.59f, 0.95f);
                        }
                        if (tagLevel == "Medium")
                        {
                            return new Color(1f, 0.76f, 0.03f);
                        }
                        if (tagLevel == "High")
                        {
                            return new Color(1f, 0.34f, 0.13f);
                        }

                        // A matching tag with any other level ends the search, so later tags are
                        // ignored and the color stays clear.
                        break;
                    }

                    break;
                case DebugControl.TerritoryAnalysisType.ArmyThreat:
                    color = GetMotivationColor(territory["Threat"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.GroundArmyCount:
                    {
                        // The wanted count is divided by 5 and capped at 1 to give the red
                        // intensity. For example, 2 armies give 0.4, and 5 or more give full red.
                        float groundArmies = Math.Min(territory["WantedGroundArmies"]["Value"].ToObject<float>() / 5f, 1f);
                        color = new Color(groundArmies, 0f, 0f);
                        break;
                    }
                case DebugControl.TerritoryAnalysisType.NavalArmyCount:
                    {
                        // Same scaling as the ground count: 3 wanted naval armies give a red value
                        // of 0.6.
                        float navalArmies = Math.Min(territory["WantedNavalArmies"]["Value"].ToObject<float>() / 5f, 1f);
                        color = new Color(navalArmies, 0f, 0f);
                        break;
                    }
                case DebugControl.TerritoryAnalysisType.Strategic:
                    color = GetMotivationColor(territory["StrategicScore"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.Importance:
                    color = GetMotivationColor(territory["Importance"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.CultureNeed:
                    color = GetMotivationColor(territory["CultureNeed"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.FaithNeed:
                    color = GetMotivationColor(territory["FaithNeed"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.ColonizationNeed:
                    color = GetMotivationColor(territory["ColonizationScore"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.TopologyNeed:
                    color = GetMotivationColor(territory["TopologyScore"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.NewCityNeed:
                    color = GetMotivationColor(territory["NewCityScore"]["Value"].ToObject<float>());
                    break;
                case DebugControl.TerritoryAnalysisType.Development:
                    color = GetMotivationColor(territory["DevelopmentScore"]["Value"].ToObject<float>());
                    break;
            }

            return color;
        }

        /// <summary>
        /// Buckets a score into five colors with inclusive/exclusive edges: 0.8 and above takes the
        /// top color, but exactly 0.6 fails the "&gt; 0.6" test and lands in the third band. Values
        /// above 1 take the top color, and 0.2 or less (including negatives) take the last one.
        /// This palette is shared by the territory, diplomacy and military overlays.
        /// </summary>
        private static Color GetMotivationColor(float value)
        {
            if (value >= 0.8f)
            {
                return new Color(1f, 0.34f, 0.13f);
            }

            if (value > 0.6f)
            {
                return new Color(1f, 0.76f, 0.03f);
            }

            if (value > 0.4f)
            {
                return new Color(0.13f, 0.59f, 0.95f);
            }

            if (value > 0.2f)
            {
                return new Color(0.38f, 0.49f, 0.55f);
            }

            return new Color(0.62f, 0.62f, 0.62f);
        }

        /// <summary>
        /// Returns a color from the first "Gains" tag whose numeric Value equals the integer value
        /// of fimsType, using that tag's Low/Medium/High level. A matching tag with any other level
        /// does not return, so the loop moves on to later tags. The result is Color.clear when
        /// nothing matches.
        /// </summary>
        private static Color ComputeFimsColor(JToken territory, GainType fimsType)
        {
            for (int i = 0; i < territory["TerritoryTags"].Count(); i++)
            {
                string tagType = territory["TerritoryTags"][i]["Type"].ToString();
                string tagValue = territory["TerritoryTags"][i]["Value"].ToString();
                string tagLevel = territory["TerritoryTags"][i]["Level"].ToString();
                // Because || short-circuits, int.Parse runs only for "Gains" tags, so other tag
                // kinds can hold non-numeric values. A non-numeric Value on a Gains tag would
                // throw out of the whole overlay.
                if (!(tagType == "Gains") || int.Parse(tagValue) != (int)fimsType)
                {
                    continue;
                }

                if (tagLevel == "Low")
                {
                    return new Color(0.13f, 0.59f, 0.95f);
                }

                if (tagLevel == "Medium")
                {
                    return new Color(1f, 0.76f, 0.03f);
                }

                if (tagLevel == "High")
                {
                    return new Color(1f, 0.34f, 0.13f);
                }
            }

            return Color.clear;
        }

        /// <summary>
        /// Maps one diplomatic relation JSON entry to a color. RelationState compares the
        /// relation's current state-machine state id with the integer value of each configured
        /// State. The two score types go through GetMotivationColor. Any other type, or a state
        /// with no configuration, logs an error and returns grey. The method reads
        /// diplomaticStateConfiguration, so DoStart must have completed.
        /// </summary>
        private Color ComputeDiplomacyColor(JToken relation, DebugControl.DiplomaticAnalysisType type)
        {
            switch (type)
            {
                case DebugControl.DiplomaticAnalysisType.RelationState:
                    {
                        int stateId = relation["DiplomaticContext"]["StateMachineContext"]["CurrentState"]["Id"].ToObject<int>();
                        // A linear search that returns on the first match, so if a state appears
                        // twice in the configuration, the earlier entry wins.
                        for (int i = 0; i < diplomaticStateConfiguration.Length; i++)
                        {
                            AIDiplomaticStateConfiguration configuration = diplomaticStateConfiguration[i];
                            if ((int)configuration.State == stateId)
                            {
                                return configuration.Color;
                            }
                        }

                        Diagnostics.LogError($"Could not find configuration for state {stateId}");
                        return Color.grey;
                    }
                case DebugControl.DiplomaticAnalysisType.RapportScore:
                    {
                        float value = relation["RapportScore"]["Value"].ToObject<float>();
                        return GetMotivationColor(value);
                    }
                case DebugControl.DiplomaticAnalysisType.SuperiorityScore:
                    {
                        float value = relation["SuperiorityScore"]["Value"].ToObject<float>();
                        return GetMotivationColor(value);
                    }
                default:
                    Diagnostics.LogError("Diplomatic analysis type not handled in the AI debugger");
                    return Color.grey;
            }
        }

        /// <summary>
        /// -1 means no layer is bound. OnLateUpdate refuses to draw while it is negative, and
        /// DoShutdown resets it to -1.
        /// </summary>
        [NonSerialized]
        private int layerId = -1;

        /// <summary>
        /// Polls RenderContextAccess once per frame (yield return null) until the service exists.
        /// Only then does it bind the layer, load the configuration and register on Presentation.
        /// Registration comes after layerId and diplomaticStateConfiguration are set, so anything
        /// that reaches the controller through Presentation finds them ready. If the service never
        /// appears, the coroutine keeps waiting and OnPresentationControllerStarted is never
        /// called.
        /// </summary>
        public override IEnumerator DoStart()
        {
            OnPresentationControllerStarting();
            while (terrainDebuggingService == null)
            {
                terrainDebuggingService = RenderContextAccess.GetInstance<TerrainDebuggingService>();
                yield return null;
            }

            layerId = terrainDebuggingService.BindDebugLayer("DebugAI");
            IDatabase<AIDiplomaticStateConfiguration> database = Databases.GetDatabase<AIDiplomaticStateConfiguration>(false);
            diplomaticStateConfiguration = database.GetValues();
            Presentation.PresentationAIController = this;
            OnPresentationControllerStarted();
        }

        /// <summary>
        /// Unregisters first, then clears the service and layerId so any later OnLateUpdate returns
        /// at its guard. The configuration is released after the shutdown notification. Finishes in
        /// a single step with yield break.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            Presentation.PresentationAIController = null;
            terrainDebuggingService = null;
            layerId = -1;
            OnPresentationControllerShutdown();
            diplomaticStateConfiguration = null;
            yield break;
        }

        /// <summary>
        /// Draws nothing unless the service exists, has finished loading and a layer is bound. When
        /// a redraw is requested, the layer is cleared first so the previous debugger's marks do
        /// not linger. An unlisted debugger type leaves only the battle overlay on the cleared
        /// layer.
        /// </summary>
        internal override void OnLateUpdate()
        {
            if (terrainDebuggingService == null || !terrainDebuggingService.Loaded || layerId < 0)
            {
                return;
            }

            if (DebugControl.UpdatePresentationDebugger)
            {
                terrainDebuggingService.ClearHexagons(layerId);
                switch (DebugControl.WantedDebugger)
                {
                    case DebugControl.DebuggerType.ChokePoint:
                        ShowChokePointDebug();
                        break;
                    case DebugControl.DebuggerType.ShallowWater:
                        ShowShallowWaterDebug();
                        break;
                    case DebugControl.DebuggerType.Territory:
                        ShowTerritoryDebug();
                        break;
                    case DebugControl.DebuggerType.Military:
                        ShowMilitaryDebug();
                        break;
                    case DebugControl.DebuggerType.Army:
                        ShowArmyDebug();
                        break;
                    case DebugControl.DebuggerType.Terrain:
                        ShowTerrainDebug();
                        break;
                    case DebugControl.DebuggerType.Adjacency:
                        ShowAdjacencyDebug();
                        break;
                    case DebugControl.DebuggerType.City:
                        ShowCityDebug();
                        break;
                    case DebugControl.DebuggerType.Ocean:
                        ShowOceanDebug();
                        break;
                    case DebugControl.DebuggerType.Battle:
                        ShowBattleMapDebug();
                        break;
                    case DebugControl.DebuggerType.Fortification:
                        ShowFortificationDebug();
                        break;
                    case DebugControl.DebuggerType.Diplomacy:
                        ShowDiplomacyDebug();
                        break;
                    case DebugControl.DebuggerType.Visibility:
                        ShowVisibilityDebug();
                        break;
                }

                // Runs for every debugger type and after the chosen one, so its colors replace
                // whatever that debugger set on the same hexagons.
                ShowBattleDebug();
                // The layer is shown only after all writes are done, so a frame never displays a
                // partly built overlay.
                terrainDebuggingService.DisplayDebugLayer(layerId);
                // Clearing the flag makes each redraw a single shot: data that changes afterwards
                // is not shown until something sets the flag again.
                DebugControl.UpdatePresentationDebugger = false;
            }
        }

        /// <summary>
        /// Labels every tile that has a non-zero shallow-water zone id. Tiles at zone distance 0
        /// show only the zone id, and all others show the id followed by the distance. Tiles with
        /// zone id 0 get no label at all.
        /// </summary>
        private void ShowShallowWaterDebug()
        {
            for (int i = 0; i < World.Tiles.Length; i++)
            {
                ref Tile tile = ref World.Tiles[i];
                if (tile.ShallowWaterZoneId != 0)
                {
                    if (tile.ShallowWaterZoneDistance != 0)
                    {
                        terrainDebuggingService.SetHexagonIntValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), tile.ShallowWaterZoneId, tile.ShallowWaterZoneDistance);
                    }
                    else
                    {
                        terrainDebuggingService.SetHexagonIntValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), tile.ShallowWaterZoneId);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the AI's wanted districts for the settlement under the settlement cursor. It needs
        /// a valid cursor GUID and a SettlementRequestResult with at least one Data entry, and it
        /// reads only Data[0]. Each district that passes the compute-order filter gets a type
        /// color, a label with Score and FinalScore, and white hatching if it is constructible now.
        /// </summary>
        private void ShowCityDebug()
        {
            SimulationEntityGUID settlementGUID = Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
            if (!settlementGUID.IsValid)
            {
                return;
            }

            JObject settlementRequestResult = DebugControl.SettlementRequestResult;
            if (settlementRequestResult == null || !settlementRequestResult["Data"].Any())
            {
                return;
            }

            JToken settlementData = settlementRequestResult["Data"][0];
            // The empty catch stops the loop silently at the first district whose fields are
            // missing or fail to parse. Districts already drawn keep their marks and nothing is
            // logged.
            try
            {
                JToken wantedDistricts = settlementData["WantedDistricts"];
                for (int i = 0; i < wantedDistricts.Count(); i++)
                {
                    JToken district = wantedDistricts[i];
                    int computeOrder = int.Parse(district["ComputeOrder"].ToString());
                    // When SettlementComputeOrderAtMax is set, every district is shown. Otherwise
                    // only districts up to the chosen order appear: with SettlementComputeOrder 3,
                    // orders 0 through 3 are drawn and order 4 is skipped.
                    if (!(DebugControl.SettlementComputeOrderAtMax || computeOrder <= DebugControl.SettlementComputeOrder))
                    {
                        continue;
                    }

                    // Black is the fallback for any type string that has no case below.
                    Color color = Color.black;
                    string districtType = district["Type"].ToString();
                    if (districtType != null)
                    {
                        switch (districtType)
                        {
                            case "ToBeDefined":
                                color = Color.magenta;
                                break;
                            case "Extractor":
                                color = Color.gray;
                                break;
                            case "Food":
                                color = Color.green;
                                break;
                            case "Industry":
                                color = Color.red;
                                break;
                            case "Money":
                                color = Color.yellow;
                                break;
                            case "Science":
                                color = Color.blue;
                                break;
                            case "AllReadyFilled":
                                color = new Color(0.5f, 0.25f, 0f);
                                break;
                        }
                    }

                    // The position arrives as column and row and is converted to hexagon offset
                    // coordinates through WorldPosition.
                    OffsetCoords hexagonOffsetCoords = new WorldPosition(int.Parse(district["Position"]["Column"].ToString()), int.Parse(district["Position"]["Row"].ToString())).ToHexagonOffsetCoords();
                    terrainDebuggingService.SetHexagonColor(layerId, hexagonOffsetCoords, color.ChangeAlpha(0.9f));
                    terrainDebuggingService.SetHexagonFloatValues(layerId, hexagonOffsetCoords, float.Parse(district["Score"]["Value"].ToString()), float.Parse(district["FinalScore"]["Value"].ToString()));
                    if (bool.Parse(district["IsConstructibleNow"].ToString()))
                    {
                        terrainDebuggingService.SetHexagonHatchingColor(layerId, hexagonOffsetCoords, Color.white);
                        terrainDebuggingService.SetHexagonHatchingWidth(layerId, hexagonOffsetCoords, 0.2f);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the AI tree context of the army under the army cursor, reading only Data[0]. It
        /// draws three layers in order: reachable tiles shaded by turn, path steps with a white
        /// outer border, and finally the army tile in yellow and the destination in green. Because
        /// those two are drawn last, they override any reachable-tile color on the same hexagons.
        /// </summary>
        private void ShowArmyDebug()
        {
            SimulationEntityGUID entityGUID = Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID;
            if (!entityGUID.IsValid)
            {
                return;
            }

            JObject armyRequestResult = DebugControl.ArmyRequestResult;
            if (armyRequestResult == null || !armyRequestResult["Data"].Any())
            {
                return;
            }

            JToken treeContext = armyRequestResult["Data"][0]["TreeContext"];
            JToken reachableArea = treeContext["ReachableArea"];
            int reachableTileCount = reachableArea.Value<int>("NumberOfTiles");
            if (reachableTileCount > 0)
            {
                JArray reachableNodes = reachableArea.Value<JArray>("ReachableNodes");
                // NumberOfTiles bounds the loop instead of the array's length, so any
                // ReachableNodes entries past that count are not drawn.
                for (int i = 0; i < reachableTileCount; i++)
                {
                    JToken node = reachableNodes[i];
                    int turn = node.Value<int>("Turn");
                    Color color;
                    // Turns 1 and 2 each get their own shade. Every other turn value shares the
                    // third shade.
                    if (turn == 1)
                    {
                        color = new Color(0.01f, 0.47f, 0.74f);
                    }
                    else if (turn == 2)
                    {
                        color = new Color(0.01f, 0.61f, 0.9f);
                    }
                    else
                    {
                        color = new Color(0.16f, 0.71f, 0.97f);
                    }

                    // This overload takes a tile index directly, with no conversion to offset
                    // coordinates.
                    terrainDebuggingService.SetHexagonColor(layerId, node.Value<int>("TileIndex"), color);
                }
            }

            JToken pathfindResult = treeContext["PathfindResult"];
            JToken steps = pathfindResult["Steps"];
            int stepCount = pathfindResult.Value<int>("StepCount");
            // StepCount bounds the loop in the same way, so only the first StepCount entries of
            // Steps are outlined.
            for (int j = 0; j < stepCount; j++)
            {
                OffsetCoords hexagonOffsetCoords = new WorldPosition(steps[j].Value<int>("TileIndex")).ToHexagonOffsetCoords();
                terrainDebuggingService.SetHexagonZoneId(layerId, hexagonOffsetCoords, 1);
                terrainDebuggingService.SetHexagonOuterBorderWidth(layerId, hexagonOffsetCoords, 0.3f);
                terrainDebuggingService.SetHexagonOuterBorderColor(layerId, hexagonOffsetCoords, Color.white);
            }

            JToken destination = treeContext["Destination"];
            // The destination comes as column and row and is converted with ToTileIndex, while the
            // army's own position is already a tile index.
            WorldPosition worldPosition = new WorldPosition(destination.Value<int>("Column"), destination.Value<int>("Row"));
            terrainDebuggingService.SetHexagonColor(layerId, treeContext["Army"].Value<int>("TileIndex"), Color.yellow);
            terrainDebuggingService.SetHexagonColor(layerId, worldPosition.ToTileIndex(), Color.green);
        }

        /// <summary>
        /// Non-ground tiles are painted black. Ground tiles are colored by BorderDistance at half
        /// alpha: 0 red, 1 yellow, 2 green, 3 blue, and anything farther white. Choke-point tiles
        /// also get a cyan border and hatching whose width grows with BorderCount.
        /// </summary>
        private void ShowChokePointDebug()
        {
            for (int i = 0; i < World.Tiles.Length; i++)
            {
                ref Tile tile = ref World.Tiles[i];
                if (tile.MovementType != TerrainMovementType.Ground)
                {
                    terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), Color.black);
                }
                else
                {
                    Color color = Color.white;
                    switch (tile.BorderDistance)
                    {
                        case 0:
                            color = Color.red;
                            break;
                        case 1:
                            color = Color.yellow;
                            break;
                        case 2:
                            color = Color.green;
                            break;
                        case 3:
                            color = Color.blue;
                            break;
                        default:
                            color = Color.white;
                            break;
                    }

                    terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), color.ChangeAlpha(0.5f));
                }

                if (tile.IsChokePoint)
                {
                    // The width is (BorderCount + 1) / 7. For example, BorderCount 2 gives 3/7,
                    // about 0.43, and BorderCount 6 gives 1.
                    terrainDebuggingService.SetHexagonBorderWidth(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), (tile.BorderCount + 1) / 7f);
                    terrainDebuggingService.SetHexagonHatchingWidth(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), (tile.BorderCount + 1) / 7f);
                    terrainDebuggingService.SetHexagonBorderColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), Color.cyan);
                    terrainDebuggingService.SetHexagonHatchingColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), Color.cyan);
                }
            }
        }

        /// <summary>
        /// Each Data entry i is treated as territory index i: its color is computed once, then
        /// every tile whose TileInfo.TerritoryIndex equals i is painted. This relies on the request
        /// listing territories in world index order, and it costs territories × tiles iterations.
        /// Score analyses also label each tile with the territory's value when it is positive, and
        /// LandmassDistance labels each tile with its territory's distance from the cursor's
        /// territory.
        /// </summary>
        private void ShowTerritoryDebug()
        {
            if (DebugControl.TerritoryRequestResult == null)
            {
                return;
            }

            // With an invalid cursor both indexes are -1, and the LandmassDistance branch requires
            // a non-negative cursor territory. So that analysis then paints colors but writes no
            // distances.
            int cursorTileIndex = DebugControl.CursorPosition.IsWorldPositionValid() ? DebugControl.CursorPosition.ToTileIndex() : -1;
            int cursorTerritoryIndex = cursorTileIndex >= 0 ? World.TileInfo[cursorTileIndex].TerritoryIndex : -1;
            JObject territoryRequestResult = DebugControl.TerritoryRequestResult;
            for (int i = 0; i < territoryRequestResult["Data"].Count(); i++)
            {
                JToken territory = territoryRequestResult["Data"][i];
                Color color = ComputeTerritoryColor(territory);
                for (int j = 0; j < World.TileInfo.Length; j++)
                {
                    ref TileInfo tileInfo = ref World.TileInfo[j];
                    ref Tile tile = ref World.Tiles[j];
                    if (tileInfo.TerritoryIndex != i)
                    {
                        continue;
                    }

                    terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), color.ChangeAlpha(0.6f));
                    if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.CultureNeed)
                    {
                        // Only positive values are written, so territories scoring zero show color
                        // without a number. The same rule holds for each score analysis below.
                        float cultureNeed = territory["CultureNeed"]["Value"].ToObject<float>();
                        if (cultureNeed > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), cultureNeed);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.FaithNeed)
                    {
                        float faithNeed = territory["FaithNeed"]["Value"].ToObject<float>();
                        if (faithNeed > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), faithNeed);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.ColonizationNeed)
                    {
                        float colonizationScore = territory["ColonizationScore"]["Value"].ToObject<float>();
                        if (colonizationScore > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), colonizationScore);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.TopologyNeed)
                    {
                        float topologyScore = territory["TopologyScore"]["Value"].ToObject<float>();
                        if (topologyScore > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), topologyScore);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.NewCityNeed)
                    {
                        float newCityScore = territory["NewCityScore"]["Value"].ToObject<float>();
                        if (newCityScore > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), newCityScore);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.Development)
                    {
                        float developmentScore = territory["DevelopmentScore"]["Value"].ToObject<float>();
                        if (developmentScore > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), developmentScore);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.Strategic)
                    {
                        float strategicScore = territory["StrategicScore"]["Value"].ToObject<float>();
                        if (strategicScore > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), strategicScore);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.Importance)
                    {
                        float importance = territory["Importance"]["Value"].ToObject<float>();
                        if (importance > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), importance);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.GroundArmyCount)
                    {
                        float wantedGroundArmies = territory["WantedGroundArmies"]["Value"].ToObject<float>();
                        if (wantedGroundArmies > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), wantedGroundArmies);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.NavalArmyCount)
                    {
                        float wantedNavalArmies = territory["WantedNavalArmies"]["Value"].ToObject<float>();
                        if (wantedNavalArmies > 0f)
                        {
                            terrainDebuggingService.SetHexagonFloatValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), wantedNavalArmies);
                        }
                    }
                    else if (DebugControl.WantedTerritoryAnalysis == DebugControl.TerritoryAnalysisType.LandmassDistance && cursorTerritoryIndex >= 0)
                    {
                        // LandUnit takes precedence over CanLostAtSea, which takes precedence over
                        // deep water. IncludeCloseBorder then picks the "WithCloseBorder" variant
                        // of whichever array was chosen.
                        string distancesKey = string.Empty;
                        if (DebugControl.LandUnit)
                        {
                            distancesKey = (DebugControl.IncludeCloseBorder ? "LandUnitDistancesWithCloseBorder" : "LandUnitDistances");
                        }
                        else if (DebugControl.CanLostAtSea)
                        {
                            distancesKey = (DebugControl.IncludeCloseBorder ? "ShallowWaterDistancesWithCloseBorder" : "ShallowWaterDistances");
                        }
                        else
                        {
                            distancesKey = (DebugControl.IncludeCloseBorder ? "DeepWaterDistancesWithCloseBorder" : "DeepWaterDistances");
                        }

                        JToken cursorTerritory = territoryRequestResult["Data"][cursorTerritoryIndex];
                        // The cursor territory's distance array is indexed by i, the territory
                        // being painted, so every tile shows the distance from the cursor's
                        // territory to its own territory. Values are capped at 1000: a stored 2500
                        // is displayed as 1000.
                        terrainDebuggingService.SetHexagonIntValues(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), Math.Min(1000, cursorTerritory[distancesKey][i].ToObject<int>()));
                    }
                }
            }
        }

        /// <summary>
        /// For each world territory, scans every military item in
        /// DebugControl.MilitaryRequestResult whose TargetTerritoryIndex matches. It counts all
        /// items and the "Ongoing" ones, and keeps the highest motivation. Territories with no
        /// items are skipped. Otherwise the visual center gets "ongoing, total" labels, every tile
        /// is colored by the best motivation, and any ongoing item adds a blue outer border. Cost
        /// is territories × items.
        /// </summary>
        private void ShowMilitaryDebug()
        {
            if (DebugControl.MilitaryRequestResult == null)
            {
                return;
            }

            JObject militaryRequestResult = DebugControl.MilitaryRequestResult;
            int itemCount = militaryRequestResult["Data"].Count();
            for (int i = 0; i < World.Territories.Length; i++)
            {
                int bestItemIndex = -1;
                float bestMotivation = 0f;
                int itemsOnTerritory = 0;
                int ongoingCount = 0;
                for (int j = 0; j < itemCount; j++)
                {
                    JToken item = militaryRequestResult["Data"][j];
                    if (item.Value<int>("TargetTerritoryIndex") != i)
                    {
                        continue;
                    }

                    itemsOnTerritory++;
                    float motivation = item["Motivation"].Value<float>("Value");
                    // The -1 test makes the first matching item win even when its motivation is
                    // zero or negative, since bestMotivation starts at 0. Later items replace it
                    // only if strictly greater, so ties keep the earlier one. Example: motivations
                    // -0.2 then -0.5 keep -0.2.
                    if (bestItemIndex == -1 || motivation > bestMotivation)
                    {
                        bestItemIndex = j;
                        bestMotivation = motivation;
                    }

                    if (item.Value<string>("Status") == "Ongoing")
                    {
                        ongoingCount++;
                    }
                }

                if (bestItemIndex == -1)
                {
                    continue;
                }

                Territory territory = World.Territories[i];
                terrainDebuggingService.SetHexagonIntValues(layerId, territory.VisualCenter.ToHexagonOffsetCoords(), ongoingCount, itemsOnTerritory);
                for (int k = 0; k < territory.WorldPositions.Length; k++)
                {
                    OffsetCoords hexagonOffsetCoords = territory.WorldPositions[k].ToHexagonOffsetCoords();
                    // The zone id is the territory index, so each territory's tiles share one id
                    // that differs from every other territory's.
                    terrainDebuggingService.SetHexagonZoneId(layerId, hexagonOffsetCoords, i);
                    terrainDebuggingService.SetHexagonColor(layerId, hexagonOffsetCoords, GetMotivationColor(bestMotivation).ChangeAlpha(0.8f));
                    if (ongoingCount > 0)
                    {
                        terrainDebuggingService.SetHexagonOuterBorderWidth(layerId, hexagonOffsetCoords, 1f);
                        terrainDebuggingService.SetHexagonOuterBorderColor(layerId, hexagonOffsetCoords, new Color(0f, 0.34f, 0.61f));
                    }
                }
            }
        }

        /// <summary>
        /// Ground tiles are left untouched, shallow and deep water get blue tints, and any other
        /// movement type is skipped. Each switch case that is not NotPassable uses continue, so
        /// only NotPassable reaches the dark-grey fill after the switch. The cursor tile and its
        /// exploitable neighbours are then drawn on top.
        /// </summary>
        private void ShowTerrainDebug()
        {
            for (int i = 0; i < World.Tiles.Length; i++)
            {
                ref Tile tile = ref World.Tiles[i];
                switch (tile.MovementType)
                {
                    case TerrainMovementType.Ground:
                        continue;
                    case TerrainMovementType.ShallowWater:
                        terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), new Color(0.05f, 0.28f, 0.63f, 0.6f));
                        continue;
                    case TerrainMovementType.DeepWater:
                        terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), new Color(0.1f, 0.14f, 0.49f, 0.6f));
                        continue;
                    case TerrainMovementType.NotPassable:
                        break;
                    default:
                        continue;
                }

                // 13 / 100f gives 0.13 for each color channel, at 0.8 alpha.
                terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), new Color(13 / 100f, 13 / 100f, 13 / 100f, 0.8f));
            }

            if (DebugControl.CursorPosition.IsWorldPositionValid())
            {
                // Drawn after the terrain pass, so the cursor's blue replaces any terrain tint on
                // that tile.
                ref Tile cursorTile = ref World.Tiles[DebugControl.CursorPosition.ToTileIndex()];
                terrainDebuggingService.SetHexagonColor(layerId, cursorTile.WorldPosition.ToHexagonOffsetCoords(), Color.blue.ChangeAlpha(0.4f));
                for (int j = 0; j < cursorTile.AdjacentTiles.Length; j++)
                {
                    Tile.AdjacentTile adjacentTile = cursorTile.AdjacentTiles[j];
                    // Only neighbours with a positive TileIndex that are marked exploitable are
                    // highlighted. Index 0 and negative entries are never drawn.
                    if (adjacentTile.TileIndex > 0 && adjacentTile.IsExploitable)
                    {
                        WorldPosition worldPosition = new WorldPosition(adjacentTile.TileIndex);
                        terrainDebuggingService.SetHexagonColor(layerId, worldPosition.ToHexagonOffsetCoords(), Color.cyan.ChangeAlpha(0.4f));
                    }
                }
            }
        }

        /// <summary>
        /// Works from the cursor tile. It labels that tile with its exploitable-neighbour count and
        /// total FIMS (truncated to an int), and whitens the cursor's territory. It then colors
        /// each adjacent territory by its transition type and labels each of its tiles with the
        /// distance from that tile's frontier with the cursor territory. Transition kinds without a
        /// case stay clear.
        /// </summary>
        private void ShowAdjacencyDebug()
        {
            if (!DebugControl.CursorPosition.IsWorldPositionValid())
            {
                return;
            }

            int tileIndex = DebugControl.CursorPosition.ToTileIndex();
            ref TileInfo tileInfo = ref World.TileInfo[tileIndex];
            ref Tile tile = ref World.Tiles[tileIndex];
            // Assumes the cursor tile belongs to a territory: its TerritoryIndex is used directly
            // as an index into World.Territories.
            Territory territory = World.Territories[tileInfo.TerritoryIndex];
            terrainDebuggingService.SetHexagonIntValues(layerId, DebugControl.CursorPosition.ToHexagonOffsetCoords(), tile.AdjacentExploitableTilesCount, (int)tile.AdjacentExploitableTilesFims.GetTotalFims());
            for (int i = 0; i < territory.WorldPositions.Length; i++)
            {
                terrainDebuggingService.SetHexagonColor(layerId, territory.WorldPositions[i].ToHexagonOffsetCoords(), Color.white.ChangeAlpha(0.6f));
            }

            for (int j = 0; j < territory.Adjacencies.Length; j++)
            {
                Territory.Adjacency adjacency = territory.Adjacencies[j];
                Territory adjacentTerritory = World.Territories[adjacency.TerritoryIndex];
                Color color = Color.clear;
                switch (adjacency.Transition)
                {
                    case TerritoryTransition.Soil:
                        color = new Color(0.2f, 0.41f, 0.12f, 0.6f);
                        break;
                    case TerritoryTransition.Sand:
                        color = new Color(0.98f, 0.93f, 0.3f, 0.6f);
                        break;
                    case TerritoryTransition.ShallowWater:
                        color = new Color(0.05f, 0.28f, 0.63f, 0.6f);
                        break;
                    case TerritoryTransition.DeepWater:
                        color = new Color(0.1f, 0.14f, 0.49f, 0.6f);
                        break;
                    case TerritoryTransition.LavaLand:
                        color = new Color(0.9f, 0.32f, 0f, 0.6f);
                        break;
                    case TerritoryTransition.Snow:
                        color = new Color(0.24f, 0.15f, 0.14f, 0.6f);
                        break;
                    case TerritoryTransition.Blizzard:
                        color = new Color(0.01f, 0.01f, 0.01f, 0.6f);
                        break;
                }

                for (int k = 0; k < adjacentTerritory.WorldPositions.Length; k++)
                {
                    terrainDebuggingService.SetHexagonColor(layerId, adjacentTerritory.WorldPositions[k].ToHexagonOffsetCoords(), color.ChangeAlpha(0.6f));
                    // Looks for the reverse adjacency that points back to the cursor territory and
                    // stops at the first one. DistanceToFrontiers is indexed by k, the tile's
                    // position in WorldPositions, so the two arrays must list tiles in the same
                    // order.
                    for (int l = 0; l < adjacentTerritory.Adjacencies.Length; l++)
                    {
                        Territory.Adjacency backAdjacency = adjacentTerritory.Adjacencies[l];
                        if (backAdjacency.TerritoryIndex == territory.TerritoryIndex)
                        {
                            terrainDebuggingService.SetHexagonIntValues(layerId, adjacentTerritory.WorldPositions[k].ToHexagonOffsetCoords(), backAdjacency.DistanceToFrontiers[k].Distance);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws nothing while the highlighted action's Type is None. The chosen unit, the
        /// destination (skipped for Attack actions) and the target are each colored only if they
        /// are valid. The target is drawn last, so its red wins when it shares a hexagon with the
        /// destination or the unit.
        /// </summary>
        private void ShowBattleDebug()
        {
            ActionDebugInfo battleActionToHighlight = DebugControl.BattleActionToHighlight;
            if (battleActionToHighlight.Type == ActionType.None)
            {
                return;
            }

            if (battleActionToHighlight.ChosenUnitPosition != WorldPosition.Invalid)
            {
                terrainDebuggingService.SetHexagonColor(layerId, battleActionToHighlight.ChosenUnitPosition.ToHexagonOffsetCoords(), new Color(0.22f, 0.56f, 0.24f));
            }

            if (battleActionToHighlight.Type != ActionType.Attack && battleActionToHighlight.Destination != WorldPosition.Invalid)
            {
                terrainDebuggingService.SetHexagonColor(layerId, battleActionToHighlight.Destination.ToHexagonOffsetCoords(), new Color(0.1f, 0.46f, 0.82f));
            }

            if (battleActionToHighlight.TargetPosition != WorldPosition.Invalid)
            {
                terrainDebuggingService.SetHexagonColor(layerId, battleActionToHighlight.TargetPosition.ToHexagonOffsetCoords(), new Color(0.83f, 0.18f, 0.18f));
            }
        }

        /// <summary>
        /// Tints the tiles whose ocean zone is World.MainOceanZoneId, leaving other water
        /// uncolored. It then hatches in cyan, for every settlement of every major empire, the
        /// valid position stored at index 1 of its UnitSpawnPositions.
        /// </summary>
        private void ShowOceanDebug()
        {
            for (int i = 0; i < World.Tiles.Length; i++)
            {
                ref Tile tile = ref World.Tiles[i];
                if (tile.OceanWaterZoneId == World.MainOceanZoneId)
                {
                    terrainDebuggingService.SetHexagonColor(layerId, tile.WorldPosition.ToHexagonOffsetCoords(), new Color(0.05f, 0.28f, 0.63f, 0.6f));
                }
            }

            for (int j = 0; j < Game.MajorEmpires.Length; j++)
            {
                for (int k = 0; k < Game.MajorEmpires[j].Settlements.Length; k++)
                {
                    WorldPosition position = Game.MajorEmpires[j].Settlements[k].UnitSpawnPositions[1].Position;
                    if (position != WorldPosition.Invalid)
                    {
                        terrainDebuggingService.SetHexagonHatchingWidth(layerId, position.ToHexagonOffsetCoords(), 1f);
                        terrainDebuggingService.SetHexagonHatchingColor(layerId, position.ToHexagonOffsetCoords(), Color.cyan);
                    }
                }
            }
        }

        /// <summary>
        /// Treats each index of Battle.BattleMap as a tile index and paints the entries that are
        /// zero or greater. Negative entries are left blank.
        /// </summary>
        private void ShowBattleMapDebug()
        {
            for (int i = 0; i < Battle.BattleMap.Length; i++)
            {
                if (Battle.BattleMap[i] >= 0)
                {
                    WorldPosition worldPosition = new WorldPosition(i);
                    terrainDebuggingService.SetHexagonColor(layerId, worldPosition.ToHexagonOffsetCoords(), new Color(1f, 0.34f, 0.13f, 0.6f));
                }
            }
        }

        /// <summary>
        /// Walks tile indexes from 0 up to Battle.BattleMap.Length - 1 and finds the settlement
        /// owning each tile's territory. Tiles without a settlement, or with a negative
        /// DistrictIndexInSettlement, are skipped. The rest are colored one way if the district is
        /// fortified and another way if it is not.
        /// </summary>
        private void ShowFortificationDebug()
        {
            for (int i = 0; i < Battle.BattleMap.Length; i++)
            {
                WorldPosition worldPosition = new WorldPosition(i);
                Settlement settlement = World.Territories[World.TileInfo[i].TerritoryIndex].Settlement;
                if (settlement != null)
                {
                    int districtIndex = World.Tiles[i].DistrictIndexInSettlement;
                    if (districtIndex >= 0)
                    {
                        if (settlement.Districts[districtIndex].IsFortified)
                        {
                            terrainDebuggingService.SetHexagonColor(layerId, worldPosition.ToHexagonOffsetCoords(), new Color(0.13f, 0.34f, 1f, 0.6f));
                        }
                        else
                        {
                            terrainDebuggingService.SetHexagonColor(layerId, worldPosition.ToHexagonOffsetCoords(), new Color(1f, 0.13f, 0.34f, 0.6f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Colors every territory owned by a settlement of a major empire other than
        /// DebugControl.DiplomaticAnalysisEmpireIndex. The fill comes from that owner's relation
        /// entry. The outer border comes from the analysed empire's embassy toward the owner: war
        /// shows red, otherwise complicated shows yellow, otherwise peace shows green, and any
        /// other state gets no border.
        /// </summary>
        private void ShowDiplomacyDebug()
        {
            if (DebugControl.DiplomacyRequestResult == null)
            {
                return;
            }

            JObject diplomacyRequestResult = DebugControl.DiplomacyRequestResult;
            for (int i = 0; i < World.Territories.Length; i++)
            {
                Territory territory = World.Territories[i];
                if (territory.Settlement == null)
                {
                    continue;
                }

                int empireIndex = territory.Settlement.Empire.EmpireIndex;
                // Empires whose index is at or beyond MajorEmpires.Length are skipped, as is the
                // analysed empire itself.
                if (empireIndex >= Game.MajorEmpires.Length || empireIndex == DebugControl.DiplomaticAnalysisEmpireIndex)
                {
                    continue;
                }

                // The relation request's Data array is indexed by the other empire's index.
                JToken relation = diplomacyRequestResult["Data"][empireIndex];
                Color color = ComputeDiplomacyColor(relation, DebugControl.WantedDiplomaticAnalaysis);
                Color borderColor = Color.clear;
                DiplomaticEmbassy diplomaticEmbassy = Game.MajorEmpires[DebugControl.DiplomaticAnalysisEmpireIndex].EmbassiesByEmpireIndex[empireIndex];
                if (diplomaticEmbassy.IsWar)
                {
                    borderColor = Color.red;
                }
                else if (diplomaticEmbassy.IsComplicated)
                {
                    borderColor = Color.yellow;
                }
                else if (diplomaticEmbassy.CurrentState == DiplomaticState.Peace)
                {
                    borderColor = Color.green;
                }

                for (int j = 0; j < territory.TileIndexes.Length; j++)
                {
                    OffsetCoords hexagonOffsetCoords = World.Tiles[territory.TileIndexes[j]].WorldPosition.ToHexagonOffsetCoords();
                    terrainDebuggingService.SetHexagonColor(layerId, hexagonOffsetCoords, color.ChangeAlpha(0.6f));
                    // Border settings are written only when a border color was chosen. The zone id
                    // is the owning empire's index, shared by all of that empire's territories.
                    if (borderColor != Color.clear)
                    {
                        terrainDebuggingService.SetHexagonZoneId(layerId, hexagonOffsetCoords, empireIndex);
                        terrainDebuggingService.SetHexagonOuterBorderWidth(layerId, hexagonOffsetCoords, 0.5f);
                        terrainDebuggingService.SetHexagonOuterBorderColor(layerId, hexagonOffsetCoords, borderColor);
                    }
                }
            }
        }

        /// <summary>
        /// The visibility array is indexed by tile index, covering every entry of World.Tiles.
        /// Positive values are written as labels through the tile-index overload, and zero or
        /// negative values leave the tile blank.
        /// </summary>
        private void ShowVisibilityDebug()
        {
            if (DebugControl.VisibilityRequestResult == null)
            {
                return;
            }

            JArray visibilityRequestResult = DebugControl.VisibilityRequestResult;
            for (int i = 0; i < World.Tiles.Length; i++)
            {
                int visibility = visibilityRequestResult[i].ToObject<int>();
                if (visibility > 0)
                {
                    terrainDebuggingService.SetHexagonIntValues(layerId, i, visibility);
                }
            }
        }
    }
}
