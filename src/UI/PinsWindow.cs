/*
 * Gathers every pin subset this window declares as a field, drives them through load,
 * presentation, show and update, and picks which ones are active from the current cursor. Load
 * finds the subset fields by reflection, names each subset after its field and links it back to
 * the window. PostLoad must follow, since it reads the array Load builds: it post-loads each
 * subset, drops any that fail, then gives each survivor its config definition by that name.
 * Between OnPresentationStarted and OnPresentationShuttingDown, camera, visibility, highlight and
 * pre-render events are forwarded to the subsets. Row roots under rootGroup give pins a line
 * index, so callers can spread pins across rows.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.AI;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Panels;
using Cyrotor.UI.Renderers;
using UnityEngine;


namespace Cyrotor {
    namespace Mercury.UI
    {
        public partial class PinsWindow : Cyrotor.Mercury.UI.Windows.GameWindow, Cyrotor.Mercury.UI.IPinsWindow, Cyrotor.Mercury.UI.IReloadable
        {
            #region Methods


            #region Static Methods
            /// <summary>
            /// Returns the index of the first non-null config in the definition that
            /// IsPinsConfigValid accepts for this layer and modifier, or -1 if none does. Order
            /// matters: a config with no layers and no modifiers accepts anything, so placed first
            /// it hides every later config. For example, with Configs [A (Layers [X]), B (no
            /// filters)] and layer Y, A is rejected and B gives 1.
            /// </summary>
            public static System.Int32 FindConfigIndex(Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition configDefinition, Cyrotor.Mercury.Data.CameraLayerNames.Enum cameraLayerName, Cyrotor.Mercury.Presentation.PresentationCameraController.CameraModifierID cameraLayerModifier)
            {
                System.Int32 configIndex = -1;
                // A null Configs array counts as length 0, so the loop never runs and -1 is
                // returned.
                System.Int32 configsLength = configDefinition.Configs?.Length ?? 0;
                for (System.Int32 index = 0; index < configsLength; index++)
                {
                    Cyrotor.Mercury.Data.UI.PinsConfig config = configDefinition.Configs[index];
                    // Null entries are skipped rather than treated as a match, so a gap in the
                    // data cannot be chosen.
                    if (config != null && IsPinsConfigValid(config, cameraLayerName, cameraLayerModifier))
                    {
                        configIndex = index;
                        break;
                    }
                }

                return configIndex;
            }

            /// <summary>
            /// Checks two filters, and both must pass. A null or empty Layers list allows any
            /// layer, and otherwise the layer must appear in it. Modifiers works the same way for
            /// the modifier id. Example: Layers [X, Y] with Modifiers empty accepts layer Y with
            /// any modifier, but rejects layer Z.
            /// </summary>
            public static System.Boolean IsPinsConfigValid(Cyrotor.Mercury.Data.UI.PinsConfig config, Cyrotor.Mercury.Data.CameraLayerNames.Enum cameraLayerName, Cyrotor.Mercury.Presentation.PresentationCameraController.CameraModifierID cameraModifierId)
            {
                System.Int32 layersLength = config.Layers?.Length ?? 0;
                if (layersLength > 0)
                {
                    System.Boolean layerFound = false;
                    for (System.Int32 index = 0; index < layersLength; index++)
                    {
                        if (config.Layers[index] == cameraLayerName)
                        {
                            layerFound = true;
                            break;
                        }
                    }

                    // The layer filter fails, so the method returns before the modifier filter is
                    // checked.
                    if (!layerFound)
                    {
                        return false;
                    }
                }

                System.Int32 modifiersLength = config.Modifiers?.Length ?? 0;
                if (modifiersLength > 0)
                {
                    System.Boolean modifierFound = false;
                    for (System.Int32 index = 0; index < modifiersLength; index++)
                    {
                        // Both sides are compared as integers, so a match depends on the
                        // underlying numeric values of the two enumerations, not on their names.
                        if ((System.Int32)cameraModifierId == (System.Int32)config.Modifiers[index])
                        {
                            modifierFound = true;
                            break;
                        }
                    }

                    if (!modifierFound)
                    {
                        return false;
                    }
                }

                return true;
            }
            #endregion Static Methods

            /// <summary>
            /// Coroutine that runs after the base start has finished. It rebuilds the row roots to
            /// match the world height, then starts each subset in turn, waiting for one to finish
            /// before starting the next. Each subset gets the current camera layer straight after
            /// starting, so it holds a config before any event arrives. The event handlers are
            /// attached last, so no camera, visibility, highlight or pre-render callback reaches a
            /// subset before all of them have started.
            /// </summary>
            public override System.Collections.IEnumerator OnPresentationStarted()
            {
                yield return base.OnPresentationStarted();

                // Replaces the 20 provisional rows reserved in PostLoad with one row per unit of
                // world height. Any extra children left from a larger earlier reservation get line
                // index -1.
                ReserveRoots(Cyrotor.Mercury.Interop.Snapshots.WorldSnapshot.PresentationData.WorldHeight);
                // PresentationCameraController_CameraLayerChanged and UIUpdatingManager_PreRender
                // both return early while this is null. That happens before this point and after
                // shutdown.
                cameraGraphicService = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.CameraGraphicService>(0);

                Cyrotor.Mercury.Presentation.PresentationCameraController presentationCameraController = Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController;
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.IPinsSubset pinsSubset = allPinsSubsets[index];
                    yield return pinsSubset.OnPresentationStarted();
                    pinsSubset.OnCameraLayerChanged(presentationCameraController.CameraLayerName, presentationCameraController.CameraLayerModifier.ID);
                }

                // Either the controller or this mandatory may be absent. In that case no handler
                // is attached, and RefreshSubsetsActivation treats the narrative as inactive.
                mandatoryNarrativeEventUnread = Cyrotor.Mercury.UI.Helpers.WindowsUtils.MandatoriesController?.FindMandatory<Cyrotor.Mercury.UI.MandatoryNarrativeEventUnread>();
                if (mandatoryNarrativeEventUnread != null)
                {
                    mandatoryNarrativeEventUnread.IsActiveChanged += MandatoryNarrativeEventUnread_IsActiveChanged;
                }

                presentationCameraController.CameraLayerChanged += PresentationCameraController_CameraLayerChanged;
                Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.HighlightedSettlementRegionChanged += PresentationSettlementRegionHighlightController_HighlightedSettlementChanged;
                Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.VisibilityDataChanged += PresentationVisibilityController_VisibilityDataChanged;
                Cyrotor.UI.UIUpdatingManager.PreRender += UIUpdatingManager_PreRender;
            }

            /// <summary>
            /// Tears down in roughly the reverse order of OnPresentationStarted. Handlers are
            /// detached first, so no callback reaches a subset during its shutdown. Each subset is
            /// deactivated before it shuts down, and the base shutdown runs last.
            /// </summary>
            public override void OnPresentationShuttingDown()
            {
                Cyrotor.UI.UIUpdatingManager.PreRender -= UIUpdatingManager_PreRender;
                Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.VisibilityDataChanged -= PresentationVisibilityController_VisibilityDataChanged;
                Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.HighlightedSettlementRegionChanged -= PresentationSettlementRegionHighlightController_HighlightedSettlementChanged;
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerChanged -= PresentationCameraController_CameraLayerChanged;

                if (mandatoryNarrativeEventUnread != null)
                {
                    mandatoryNarrativeEventUnread.IsActiveChanged -= MandatoryNarrativeEventUnread_IsActiveChanged;
                    // Clearing the reference makes RefreshSubsetsActivation read the narrative as
                    // inactive from now on.
                    mandatoryNarrativeEventUnread = null;
                }

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.IPinsSubset subset = allPinsSubsets[index];
                    subset.Deactivate();
                    subset.OnPresentationShuttingDown();
                }

                // Nulling the service makes any remaining camera-layer or pre-render call return
                // at its guard.
                cameraGraphicService = null;
                base.OnPresentationShuttingDown();
            }

            /// <summary>
            /// Forwards the new local empire index to every subset, in array order.
            /// </summary>
            public override void OnLocalEmpireChange(System.Int32 localEmpireIndex)
            {
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].OnLocalEmpireChange(localEmpireIndex);
                }
            }

            /// <summary>
            /// Only forwards the cursor to subsets. Which subsets are active is decided separately
            /// by RefreshSubsetsActivation.
            /// </summary>
            public override void OnCursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
            {
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].OnCursorChange(cursor);
                }
            }

            /// <summary>
            /// Spreads items over the reserved rows round-robin by taking the remainder. With 20
            /// rows, item 45 goes to row 5 and item 19 to row 19. Roots must be reserved first,
            /// because the method divides by the row count.
            /// </summary>
            public System.Int32 GetRowIndexForPreAllocation(System.Int32 itemIndex)
            {
                return itemIndex % allRootsPerLineIndex.Length;
            }

            /// <summary>
            /// Out-of-range rows are logged and clamped rather than rejected. With 20 rows, -3
            /// becomes 0 and 25 becomes 19.
            /// </summary>
            public System.Int32 ClampRowIndex(System.Int32 rowIndex)
            {
                if (rowIndex < 0)
                {
                    Cyrotor.Diagnostics.LogWarning(string.Format("Line Index '{0}' is invalid", rowIndex));
                    return 0;
                }

                if (rowIndex >= allRootsPerLineIndex.Length)
                {
                    Cyrotor.Diagnostics.LogWarning(string.Format("Line Index '{0}' is invalid (Max is '{1}')", rowIndex, allRootsPerLineIndex.Length - 1));
                    return allRootsPerLineIndex.Length - 1;
                }

                return rowIndex;
            }

            /// <summary>
            /// Does no bounds check. Callers that are unsure of the index should pass it through
            /// ClampRowIndex first.
            /// </summary>
            public Cyrotor.UI.UITransform GetPinsRoot(System.Int32 lineIndex)
            {
                return allRootsPerLineIndex[lineIndex];
            }

            /// <summary>
            /// Sets each cursor-dependent subset's activation from the type of the current cursor.
            /// Type tests use "is", so a derived cursor counts as its base type. With a null cursor
            /// every test is false: subsets gated on a negated test, such as army, battle, resource
            /// deposit and city pins, are activated, and the rest are not. Subsets not listed here
            /// are not touched by this method.
            /// </summary>
            public void RefreshSubsetsActivation()
            {
                Cyrotor.Mercury.Presentation.Cursor currentCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor;

                System.Boolean isDistrictPlacementCursor = currentCursor is Cyrotor.Mercury.Presentation.DistrictPlacementCursor;
                System.Boolean isDepositInvestmentCursor = currentCursor is Cyrotor.Mercury.Presentation.ResourceDepositeInvestmentCursor;
                // Army pins are hidden only while placing a district or investing in a deposit.
                armyPins.UpdateActivation(!isDistrictPlacementCursor && !isDepositInvestmentCursor);

                System.Boolean isRansackCursor = currentCursor is Cyrotor.Mercury.Presentation.ArmyRansackCursor;
                availableRansackPins.UpdateActivation(isRansackCursor);
                availableCutForestPins.UpdateActivation(currentCursor is Cyrotor.Mercury.Presentation.ArmyCutForestCursor);
                affinityStealTerritoryPreviewPins.UpdateActivation(currentCursor is Cyrotor.Mercury.Presentation.ArmyStealTerritoryCursor);

                System.Boolean isArmyCursor = currentCursor is Cyrotor.Mercury.Presentation.BaseArmyCursor;
                System.Boolean isBattleReportCursor = currentCursor is Cyrotor.Mercury.Presentation.BattleReportCursor;
                battleUnitPins.UpdateActivation(isBattleReportCursor);
                participantPins.UpdateActivation(isBattleReportCursor);
                // Capture points show for battle reports and for any cursor derived from
                // BaseArmyCursor.
                battleCapturePointPins.UpdateActivation(isBattleReportCursor || isArmyCursor);

                // Squadron damage cursors count as bombardment, which hides battle and aftermath
                // pins and shows bombardment unit pins.
                System.Boolean isBombardCursor = currentCursor is Cyrotor.Mercury.Presentation.ArmyBombardCursor || currentCursor is Cyrotor.Mercury.Presentation.BaseSquadronDamageCursor;
                battlePins.UpdateActivation(!isBombardCursor);
                battleAftermathPins.UpdateActivation(!isBombardCursor);
                bombardmentAftermathPins.UpdateActivation(!isBombardCursor);
                bombardmentBattleUnitPins.UpdateActivation(isBombardCursor);

                districtPlacementPins.UpdateActivation(currentCursor is Cyrotor.Mercury.Presentation.DistrictPlacementCursor);
                settlementPlacementPins.UpdateActivation(currentCursor is Cyrotor.Mercury.Presentation.SettlementPlacementCursor);

                System.Boolean isSettlementCursor = currentCursor is Cyrotor.Mercury.Presentation.SettlementCursor;
                unitSpawnPointPins.UpdateActivation(isSettlementCursor);

                System.Boolean isDiplomaticTradeCursor = currentCursor is Cyrotor.Mercury.Presentation.DiplomaticCursor_Trade;
                // Administrative centres show under ransack, bombardment, settlement and
                // diplomatic trade cursors.
                administrativeCenterPins.UpdateActivation(isRansackCursor || isBombardCursor || isSettlementCursor || isDiplomaticTradeCursor);

                System.Boolean isDiplomaticCursor = currentCursor is Cyrotor.Mercury.Presentation.BaseDiplomaticCursor;
                diplomaticGrievancePins.UpdateActivation(isDiplomaticCursor);
                diplomaticDemandPins.UpdateActivation(isDiplomaticCursor);
                resourceDepositPins.UpdateActivation(!isDiplomaticCursor && !isRansackCursor);
                tradeRoadDepositPins.UpdateActivation(!isRansackCursor);
                empireWideConstructionPins.UpdateActivation(!isDiplomaticCursor && !isBattleReportCursor);
                // The trade cursor is presumably a diplomatic cursor, but this keeps city pins
                // visible under it anyway. Under a plain diplomatic cursor the expression is
                // false, and under the trade cursor it is true.
                cityPins.UpdateActivation(!isDiplomaticCursor || isDiplomaticTradeCursor);
                tradeRoadDistrictNodePins.UpdateActivation(isDiplomaticTradeCursor);

                Cyrotor.Mercury.Presentation.ReligionCursor religionCursor = currentCursor as Cyrotor.Mercury.Presentation.ReligionCursor;
                System.Boolean isReligionCursor = religionCursor != null;
                // A selected territory is one with index 0 or above. A negative index means
                // nothing is selected, so strength pins stay off while influence pins stay on.
                System.Boolean hasReligionTerritorySelected = isReligionCursor && religionCursor.SelectedTerritoryIndex >= 0;
                religionInfluencePins.UpdateActivation(isReligionCursor);
                religionInfluenceStrengthPins.UpdateActivation(hasReligionTerritorySelected);
                holySitePins.UpdateActivation(isReligionCursor);

                Cyrotor.Mercury.Presentation.SocietyCursor societyCursor = currentCursor as Cyrotor.Mercury.Presentation.SocietyCursor;
                System.Boolean isSocietyCursor = societyCursor != null;
                System.Boolean hasSocietyTerritorySelected = isSocietyCursor && societyCursor.SelectedTerritoryIndex >= 0;
                cultureInfluencePins.UpdateActivation(isSocietyCursor);
                culturePointOfInterestPins.UpdateActivation(isSocietyCursor);
                cultureInfluenceStrengthPins.UpdateActivation(hasSocietyTerritorySelected);

                // Narrative pins depend only on whether the unread narrative mandatory is active.
                // When the mandatory is absent they are off.
                narrativePins.UpdateActivation(mandatoryNarrativeEventUnread?.IsActive ?? false);
            }

            /// <summary>
            /// Clears every subset's config before fetching the definitions again, so each subset
            /// sees null before its new definition arrives.
            /// </summary>
            void Cyrotor.Mercury.UI.IReloadable.Reload()
            {
                ClearPinsConfig();
                SetupPinsConfig();
            }

            /// <summary>
            /// Builds allPinsSubsets in two passes over the instance fields: the first counts the
            /// subset fields so the array can be sized exactly, and the second fills it. Array
            /// order follows the order GetFields returns. TryGetPinsSubset and GetPinsSubset return
            /// the first match in that order.
            /// </summary>
            protected override void Load()
            {
                base.Load();

                System.Reflection.FieldInfo[] fields = GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);

                System.Int32 subsetCount = 0;
                for (System.Int32 index = 0; index < fields.Length; index++)
                {
                    // Tests the declared field type. The IPinsSubset[] array field itself is not
                    // assignable to IPinsSubset, so it is not counted.
                    if (typeof(Cyrotor.Mercury.UI.IPinsSubset).IsAssignableFrom(fields[index].FieldType))
                    {
                        subsetCount++;
                    }
                }

                System.Int32 subsetIndex = 0;
                allPinsSubsets = new Cyrotor.Mercury.UI.IPinsSubset[subsetCount];
                for (System.Int32 index = 0; index < fields.Length; index++)
                {
                    System.Reflection.FieldInfo field = fields[index];
                    if (typeof(Cyrotor.Mercury.UI.IPinsSubset).IsAssignableFrom(field.FieldType))
                    {
                        Cyrotor.Mercury.UI.IPinsSubset subset = field.GetValue(this) as Cyrotor.Mercury.UI.IPinsSubset;
                        string fieldName = field.Name;
                        // Upper-cases the first letter of the field name, so "armyPins" becomes
                        // "ArmyPins". SetupPinsConfig uses this name as the database key, so
                        // renaming a field changes which config definition the subset gets.
                        subset.Name = new Cyrotor.StaticString(fieldName.Substring(0, 1).ToUpper() + fieldName.Substring(1, fieldName.Length - 1));
                        allPinsSubsets[subsetIndex] = subset;
                        subsetIndex++;
                    }
                }

                // Every subset is linked to the window only after the whole array is filled. The
                // loop runs to subsetIndex, the number actually stored.
                for (System.Int32 index = 0; index < subsetIndex; index++)
                {
                    allPinsSubsets[index].SetPinsWindow(this);
                }
            }

            /// <summary>
            /// Releases the row roots, unlinks every subset, and drops the array. After this
            /// AllPinsSubsetsLength is 0, so every later loop over subsets does nothing.
            /// </summary>
            protected override void Unload()
            {
                base.Unload();
                UnloadRoots();

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].SetPinsWindow(null);
                }

                allPinsSubsets = null;
            }

            /// <summary>
            /// Reserves 20 provisional rows, then post-loads the subsets one by one, waiting on
            /// each. A subset that does not report Loaded is unlinked, nulled and moved to the end.
            /// The array is then shrunk, so only loaded subsets remain before configs are assigned.
            /// </summary>
            protected override System.Collections.IEnumerator PostLoad()
            {
                yield return base.PostLoad();

                ReserveRoots(20);

                System.Int32 numberOfInvalidSubsets = 0;
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                System.Int32 index = 0;
                while (index < pinsSubsetLength)
                {
                    Cyrotor.Mercury.UI.IPinsSubset pinsSubset = allPinsSubsets[index];
                    // Removed subsets collect at the tail as nulls. Reaching one means every live
                    // entry has already been processed.
                    if (pinsSubset == null)
                    {
                        break;
                    }

                    yield return pinsSubset.DoPostLoad();

                    if (!pinsSubset.Loaded)
                    {
                        numberOfInvalidSubsets++;
                        pinsSubset.SetPinsWindow(null);
                        allPinsSubsets[index] = null;

                        // Move the removed subset to the end of the array.
                        for (System.Int32 swapIndex = index + 1; swapIndex < pinsSubsetLength; swapIndex++)
                        {
                            // Each swap moves the null one slot toward the end. Example: [A, B, C,
                            // D] with B removed at index 1 becomes [A, C, D, null].
                            Cyrotor.Mercury.UI.IPinsSubset previous = allPinsSubsets[swapIndex - 1];
                            allPinsSubsets[swapIndex - 1] = allPinsSubsets[swapIndex];
                            allPinsSubsets[swapIndex] = previous;
                        }

                        // Steps back so that the increment below lands on the same index. The
                        // subset that just moved into this slot, C in the example, is then
                        // post-loaded next.
                        index--;
                    }

                    index++;
                }

                if (numberOfInvalidSubsets > 0)
                {
                    // Cuts off the trailing nulls. For example, 4 subsets with 1 invalid leaves an
                    // array of length 3.
                    System.Array.Resize(ref allPinsSubsets, pinsSubsetLength - numberOfInvalidSubsets);
                }

                // Runs only after the array holds loaded subsets alone, so no config is assigned
                // to a dropped subset.
                SetupPinsConfig();
            }

            /// <summary>
            /// Clears configs first, then pre-unloads only the subsets that report Loaded. The base
            /// pre-unload runs last.
            /// </summary>
            protected override void PreUnload()
            {
                ClearPinsConfig();

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    if (allPinsSubsets[index].Loaded)
                    {
                        allPinsSubsets[index].PreUnload();
                    }
                }

                base.PreUnload();
            }

            /// <summary>
            /// Only subsets marked AlwaysActivated are activated on show. The others wait for
            /// RefreshSubsetsActivation or the generic activation methods.
            /// </summary>
            protected override void OnBeginShow(System.Boolean instant)
            {
                base.OnBeginShow(instant);

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.IPinsSubset subset = allPinsSubsets[index];
                    if (subset.AlwaysActivated)
                    {
                        subset.TryActivate();
                    }
                }
            }

            /// <summary>
            /// Every subset is deactivated on hide, including the always-activated ones.
            /// OnBeginShow reactivates those.
            /// </summary>
            protected override void OnBeginHide(System.Boolean instant)
            {
                base.OnBeginHide(instant);

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].Deactivate();
                }
            }

            /// <summary>
            /// Each update, a subset with a pending activation tries again. If that attempt fails,
            /// its refresh is skipped for this frame. A subset that is activated, whether just now
            /// or earlier, refreshes only when it is dirty.
            /// </summary>
            protected override void SpecificUpdate()
            {
                base.SpecificUpdate();

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.IPinsSubset subset = allPinsSubsets[index];
                    if (subset.IsActivationPending && !subset.TryActivate())
                    {
                        continue;
                    }

                    if (subset.Activated)
                    {
                        subset.RefreshIfDirty();
                    }
                }
            }

            /// <summary>
            /// Reserves one more child than rowsNumber under rootGroup; the loop below skips
            /// rootSample when it appears among the children. Rows are assigned in reverse: with
            /// rowsNumber 3 and children [sample, c1, c2, c3], c1 gets row 2, c2 row 1 and c3 row
            /// 0. Every pin under a row root is told its row index.
            /// </summary>
            private void ReserveRoots(System.Int32 rowsNumber)
            {
                rootGroup.ReserveChildren(rowsNumber + 1, rootSample.transform, "Item");

                ref Cyrotor.UI.PerformanceList<Cyrotor.UI.UITransform> children = ref rootGroup.Children;
                System.Int32 childrenCount = children.Count;
                // A fresh array is built on each call, so a second reservation replaces the first
                // row mapping entirely.
                allRootsPerLineIndex = new Cyrotor.UI.UITransform[rowsNumber];

                System.Int32 lineIndex = rowsNumber - 1;
                for (System.Int32 index = 0; index < childrenCount; index++)
                {
                    Cyrotor.UI.UITransform child = children.Data[index];
                    if (child == rootSample)
                    {
                        continue;
                    }

                    if (lineIndex >= 0)
                    {
                        allRootsPerLineIndex[lineIndex] = child;
                        // The child is loaded before its pins are searched, so the pins it
                        // contains are present when they get their row.
                        child.LoadIfNecessary();

                        Cyrotor.Mercury.UI.Pin[] pins = child.GetComponentsInChildren<Cyrotor.Mercury.UI.Pin>();
                        for (System.Int32 pinIndex = 0; pinIndex < pins.Length; pinIndex++)
                        {
                            pins[pinIndex].SetLineIndex(lineIndex);
                        }

                        lineIndex--;
                    }
                    else
                    {
                        // Children beyond rowsNumber, such as those left after PostLoad's 20 rows
                        // when the world height is smaller, are not mapped to any row. Their pins
                        // get -1.
                        Cyrotor.Mercury.UI.Pin[] pins = child.GetComponentsInChildren<Cyrotor.Mercury.UI.Pin>();
                        for (System.Int32 pinIndex = 0; pinIndex < pins.Length; pinIndex++)
                        {
                            pins[pinIndex].SetLineIndex(-1);
                        }
                    }
                }
            }

            private void UnloadRoots()
            {
                allRootsPerLineIndex = null;
            }

            /// <summary>
            /// Looks up each subset's config definition under its Name. A missing definition is
            /// still passed to the subset, as null, and an error is logged, so the subset ends up
            /// with no config rather than an old one.
            /// </summary>
            private void SetupPinsConfig()
            {
                Cyrotor.Framework.IDatabase<Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition> database = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition>(false);

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.IPinsSubset subset = allPinsSubsets[index];
                    Cyrotor.Mercury.Data.UI.PinsSubsetConfigDefinition configDefinition = database.GetValue(subset.Name);
                    subset.SetConfig(configDefinition);
                    if (configDefinition == null)
                    {
                        Cyrotor.Diagnostics.LogError(string.Format("[Pin] Missing PinsSubsetConfigDefinition '{0}'", subset.Name));
                    }
                }
            }

            private void ClearPinsConfig()
            {
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].SetConfig(null);
                }
            }

            /// <summary>
            /// Any change to the narrative mandatory's active state re-runs the whole activation
            /// pass, which updates narrativePins.
            /// </summary>
            private void MandatoryNarrativeEventUnread_IsActiveChanged(Cyrotor.Mercury.UI.Mandatory source)
            {
                RefreshSubsetsActivation();
            }

            /// <summary>
            /// Sends the new camera layer and modifier to every subset, so each can pick its
            /// matching config. Nothing is sent while the window is hidden or while there is no
            /// camera service, that is, before presentation start or after shutdown.
            /// </summary>
            private void PresentationCameraController_CameraLayerChanged()
            {
                if (!Shown)
                {
                    return;
                }

                if (cameraGraphicService == null)
                {
                    return;
                }

                Cyrotor.Mercury.Presentation.PresentationCameraController presentationCameraController = Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController;
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].OnCameraLayerChanged(presentationCameraController.CameraLayerName, presentationCameraController.CameraLayerModifier.ID);
                }
            }

            /// <summary>
            /// Forwards visibility changes to every subset, whether it is activated or not.
            /// </summary>
            private void PresentationVisibilityController_VisibilityDataChanged()
            {
                System.Int32 pinsSubsetLength = allPinsSubsets.Length;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    allPinsSubsets[index].OnVisibilityDataChanged();
                }
            }

            /// <summary>
            /// Runs before each render while the window is shown and the presentation UI exists.
            /// Moving means the squared distance since the last call exceeds float.Epsilon, and
            /// that flag goes to each activated subset along with the camera.
            /// </summary>
            private void UIUpdatingManager_PreRender()
            {
                if (cameraGraphicService == null || Cyrotor.Mercury.Presentation.Presentation.PresentationUIController == null || !Shown)
                {
                    return;
                }

                UnityEngine.Vector3 position = cameraGraphicService.Camera.transform.position;
                System.Boolean cameraMoved = (position - cameraPosition).sqrMagnitude > float.Epsilon;
                // The stored position is updated only when the guard passes. After the window is
                // hidden and shown again, the first comparison is against the position from before
                // the hide.
                cameraPosition = position;

                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.IPinsSubset subset = allPinsSubsets[index];
                    if (subset.Activated)
                    {
                        subset.OnPreRender(cameraGraphicService.Camera, cameraMoved);
                    }
                }
            }

            /// <summary>
            /// Only subsets derived from AbstractSettlementPinsSubset receive the highlighted
            /// settlement. The others are skipped.
            /// </summary>
            private void PresentationSettlementRegionHighlightController_HighlightedSettlementChanged(Cyrotor.Mercury.Simulation.SimulationEntityGUID highlightedSettlementGuid)
            {
                System.Int32 pinsSubsetLength = allPinsSubsets.Length;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    Cyrotor.Mercury.UI.AbstractSettlementPinsSubset settlementPinsSubset = allPinsSubsets[index] as Cyrotor.Mercury.UI.AbstractSettlementPinsSubset;
                    if (settlementPinsSubset != null)
                    {
                        settlementPinsSubset.RefreshHighlightedSettlement(highlightedSettlementGuid);
                    }
                }
            }
            #endregion Methods


            #region Properties
            /// <summary>
            /// Exposes the serialized tempParent transform to callers.
            /// </summary>
            public Cyrotor.UI.UITransform TempParent
            {
                get { return tempParent; }
            }

            /// <summary>
            /// Null-safe count. It is 0 before Load and after Unload, so the loops that use it do
            /// nothing then.
            /// </summary>
            private System.Int32 AllPinsSubsetsLength
            {
                get { return allPinsSubsets == null ? 0 : allPinsSubsets.Length; }
            }
            #endregion Properties

            #region Public Methods

            /// <summary>
            /// Activates the first subset of the given type, if any. Nothing happens when none is
            /// found.
            /// </summary>
            public void ActivateSubset<TSubsetType>() where TSubsetType: class, Cyrotor.Mercury.UI.IPinsSubset
            {
                TSubsetType subset;
                if (TryGetPinsSubset<TSubsetType>(out subset))
                {
                    subset.TryActivate();
                }
            }

            public void DeactivateSubset<TSubsetType>() where TSubsetType: class, Cyrotor.Mercury.UI.IPinsSubset
            {
                TSubsetType subset;
                if (TryGetPinsSubset<TSubsetType>(out subset))
                {
                    subset.Deactivate();
                }
            }

            /// <summary>
            /// Activates the subset when activate is true and deactivates it when false. Nothing
            /// happens when no subset of that type exists.
            /// </summary>
            public void UpdateSubsetActivation<TSubsetType>(System.Boolean activate) where TSubsetType: class, Cyrotor.Mercury.UI.IPinsSubset
            {
                TSubsetType subset;
                if (TryGetPinsSubset<TSubsetType>(out subset))
                {
                    if (activate)
                    {
                        subset.TryActivate();
                    }
                    else
                    {
                        subset.Deactivate();
                    }
                }
            }

            /// <summary>
            /// Returns the first subset in array order that is of the requested type. Asking for a
            /// base type returns whichever derived subset comes first.
            /// </summary>
            public System.Boolean TryGetPinsSubset<TSubsetType>(out TSubsetType result) where TSubsetType: class, Cyrotor.Mercury.UI.IPinsSubset
            {
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    result = allPinsSubsets[index] as TSubsetType;
                    if (result != null)
                    {
                        return true;
                    }
                }

                result = null;
                return false;
            }

            /// <summary>
            /// Same search as TryGetPinsSubset, but it logs a warning and returns null when nothing
            /// matches.
            /// </summary>
            public TSubsetType GetPinsSubset<TSubsetType>() where TSubsetType: class, Cyrotor.Mercury.UI.IPinsSubset
            {
                System.Int32 pinsSubsetLength = AllPinsSubsetsLength;
                for (System.Int32 index = 0; index < pinsSubsetLength; index++)
                {
                    TSubsetType subset = allPinsSubsets[index] as TSubsetType;
                    if (subset != null)
                    {
                        return subset;
                    }
                }

                Cyrotor.UI.Diagnostics.LogWarning("PinsSubset '{0}' could not be found.", typeof(TSubsetType));
                return null;
            }
            #endregion Public Methods
        }
    }

}

namespace Cyrotor
{
    namespace Mercury.UI
    {
        partial class PinsWindow
        {
            #region Fields
            
            /// <summary>
            /// Each field below whose type implements IPinsSubset is picked up by Load. Its field
            /// name, with the first letter upper-cased, is the key of its config definition. The
            /// header attributes only group the fields in the Unity inspector.
            /// </summary>
            [UnityEngine.HeaderAttribute("Affinity")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.AffinityActionDepositInvestmentPinSubset affinityActionDepositInvestmentPins = new Cyrotor.Mercury.UI.AffinityActionDepositInvestmentPinSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.AffinityStealTerritoryPinSubset affinityStealTerritoryPins = new Cyrotor.Mercury.UI.AffinityStealTerritoryPinSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.AffinityStealTerritoryPreviewPinSubset affinityStealTerritoryPreviewPins = new Cyrotor.Mercury.UI.AffinityStealTerritoryPreviewPinSubset();
            [UnityEngine.HeaderAttribute("Army")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.ArmyPinsSubset armyPins = new Cyrotor.Mercury.UI.ArmyPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.SquadronPinsSubset squadronPins = new Cyrotor.Mercury.UI.SquadronPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.AvailableRansackPinsSubset availableRansackPins = new Cyrotor.Mercury.UI.AvailableRansackPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.RansackPinsSubset ransackPins = new Cyrotor.Mercury.UI.RansackPinsSubset();
            [UnityEngine.HeaderAttribute("Battle")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BattleUnitPinsSubset battleUnitPins = new Cyrotor.Mercury.UI.BattleUnitPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BombardmentBattleUnitPinsSubset bombardmentBattleUnitPins = new Cyrotor.Mercury.UI.BombardmentBattleUnitPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BattleCapturePointPinsSubset battleCapturePointPins = new Cyrotor.Mercury.UI.BattleCapturePointPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BattlePinsSubset battlePins = new Cyrotor.Mercury.UI.BattlePinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BattleAftermathPinsSubset battleAftermathPins = new Cyrotor.Mercury.UI.BattleAftermathPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.ParticipantPinsSubset participantPins = new Cyrotor.Mercury.UI.ParticipantPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BattlePreviewPinsSubset battlePreviewPins = new Cyrotor.Mercury.UI.BattlePreviewPinsSubset();
            [UnityEngine.HeaderAttribute("Bombardment")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.BombardmentAftermathPinsSubset bombardmentAftermathPins = new Cyrotor.Mercury.UI.BombardmentAftermathPinsSubset();
            [UnityEngine.HeaderAttribute("Diplomacy")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.TradeRoadDepositPinsSubset tradeRoadDepositPins = new Cyrotor.Mercury.UI.TradeRoadDepositPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.TradeRoadDistrictNodePinsSubset tradeRoadDistrictNodePins = new Cyrotor.Mercury.UI.TradeRoadDistrictNodePinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.DiplomaticGrievancePinsSubset diplomaticGrievancePins = new Cyrotor.Mercury.UI.DiplomaticGrievancePinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.DiplomaticDemandPinsSubset diplomaticDemandPins = new Cyrotor.Mercury.UI.DiplomaticDemandPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.PingPinsSubset pingPins = new Cyrotor.Mercury.UI.PingPinsSubset();
            [UnityEngine.HeaderAttribute("Narrative")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.NarrativePinsSubset narrativePins = new Cyrotor.Mercury.UI.NarrativePinsSubset();
            [UnityEngine.HeaderAttribute("Religion")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.ReligionInfluencePinsSubset religionInfluencePins = new Cyrotor.Mercury.UI.ReligionInfluencePinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.ReligionInfluenceStrengthPinsSubset religionInfluenceStrengthPins = new Cyrotor.Mercury.UI.ReligionInfluenceStrengthPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.HolySitePinsSubset holySitePins = new Cyrotor.Mercury.UI.HolySitePinsSubset();
            [UnityEngine.HeaderAttribute("Culture")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CultureInfluencePinsSubset cultureInfluencePins = new Cyrotor.Mercury.UI.CultureInfluencePinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CultureInfluenceStrengthPinsSubset cultureInfluenceStrengthPins = new Cyrotor.Mercury.UI.CultureInfluenceStrengthPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CulturePointOfInterestPinsSubset culturePointOfInterestPins = new Cyrotor.Mercury.UI.CulturePointOfInterestPinsSubset();
            [UnityEngine.HeaderAttribute("Settlement")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CityPinsSubset cityPins = new Cyrotor.Mercury.UI.CityPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.MinorCityPinsSubset minorCityPins = new Cyrotor.Mercury.UI.MinorCityPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CampPinsSubset campPins = new Cyrotor.Mercury.UI.CampPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.SettlementPlacementPinsSubset settlementPlacementPins = new Cyrotor.Mercury.UI.SettlementPlacementPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.DistrictPlacementPinsSubset districtPlacementPins = new Cyrotor.Mercury.UI.DistrictPlacementPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.UnitSpawnPointPinsSubset unitSpawnPointPins = new Cyrotor.Mercury.UI.UnitSpawnPointPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.MinorFactionSpawnPointPinsSubset minorFactionSpawnPointPins = new Cyrotor.Mercury.UI.MinorFactionSpawnPointPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.EmpireWideConstructionPinsSubset empireWideConstructionPins = new Cyrotor.Mercury.UI.EmpireWideConstructionPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.AvailableCutForestPinsSubset availableCutForestPins = new Cyrotor.Mercury.UI.AvailableCutForestPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.AdministrativeCenterPinsSubset administrativeCenterPins = new Cyrotor.Mercury.UI.AdministrativeCenterPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.RoundhousePinsSubset roundHousePins = new Cyrotor.Mercury.UI.RoundhousePinsSubset();
            [UnityEngine.HeaderAttribute("Terrain")] [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.ResourceDepositPinSubset resourceDepositPins = new Cyrotor.Mercury.UI.ResourceDepositPinSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CollectableCuriosityPinsSubset collectableCuriosityPins = new Cyrotor.Mercury.UI.CollectableCuriosityPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.CollectedCuriosityPinsSubset collectedCuriosityPins = new Cyrotor.Mercury.UI.CollectedCuriosityPinsSubset();
            [UnityEngine.SerializeField] private Cyrotor.Mercury.UI.NaturalWonderPinsSubset naturalWonderPins = new Cyrotor.Mercury.UI.NaturalWonderPinsSubset();
            /// <summary>
            /// Camera position from the last pre-render that passed its guard. Because it starts at
            /// zero, the first pre-render reports movement unless the camera is exactly at the
            /// origin.
            /// </summary>
            private UnityEngine.Vector3 cameraPosition = UnityEngine.Vector3.zero;
            [UnityEngine.SerializeField] private Cyrotor.UI.UITransform tempParent = default;

            /// <summary>
            /// Parent of the row roots that ReserveRoots creates and maps.
            /// </summary>
            [UnityEngine.SerializeField] private Cyrotor.UI.UITransform rootGroup = default;

            /// <summary>
            /// Template for the row roots. ReserveRoots skips it when it appears among rootGroup's
            /// children, so it never becomes a row.
            /// </summary>
            [UnityEngine.SerializeField] private Cyrotor.UI.UITransform rootSample = default;

            /// <summary>
            /// Subsets found by Load and filtered by PostLoad. It is null before Load and after
            /// Unload.
            /// </summary>
            private Cyrotor.Mercury.UI.IPinsSubset[] allPinsSubsets = default;

            /// <summary>
            /// Row roots indexed by line index. ReserveRoots fills it in reverse child order, and
            /// UnloadRoots clears it.
            /// </summary>
            private Cyrotor.UI.UITransform[] allRootsPerLineIndex = default;

            /// <summary>
            /// Set when presentation starts and cleared at shutdown. Camera-layer and pre-render
            /// handling check it before doing any work.
            /// </summary>
            private Cyrotor.Graphics.CameraGraphicService cameraGraphicService = default;

            /// <summary>
            /// Narrative mandatory found at presentation start, used for narrative pin activation.
            /// It is null when not found or after shutdown.
            /// </summary>
            private Cyrotor.Mercury.UI.MandatoryNarrativeEventUnread mandatoryNarrativeEventUnread = default;
            #endregion Fields
        }

    }

}
