/*
 * Lists the units of an army or squadron as pooled toggle items and turns clicks on them into
 * selection requests on an IMilitaryForceScreen, which owns the actual selection. Refresh runs the
 * subclass cache update and lets the subclass freeze the view. Otherwise it rebuilds three item
 * lists (filled items, one per unit info, then empty slots, then locked slots) and orders them as
 * siblings in that sequence inside the table. UnitItem_Switch reads the ctrl and shift flags and
 * the multi-selection toggle to decide between range, additive or single selection. PostLoad must
 * supply the screen before any refresh or selection call, and OnPresentationStarted subscribes to
 * the ctrl and shift actions that keep the pressed flags and the toggle in sync.
 */
using System;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using static Cyrotor.Mercury.Interop.Snapshot;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// It is not fully correct to call this class a "PANEL", the association of the visuals with the children components is made
    /// by the class "MilitaryForceScreen"...
    /// </summary>
    public abstract class MilitaryForceManagementPanel<TSnapshotData> : UIShowable, IUnitItemSelector where TSnapshotData : Snapshot.Data
    {
        /// <summary>
        /// Set in PostLoad and cleared in PreUnload; every selection change and unit index lookup
        /// goes through it, so Refresh or a click handled outside that window would dereference
        /// null.
        /// </summary>
        protected IMilitaryForceScreen militaryForceScreen;

        [Header("Header")]
        [SerializeField]
        private UILabel militaryForceCompositionLabel;
        [SerializeField]
        private UIToggleWithSlider multiSelectionToggle;
        [SerializeField]
        private UITooltip multiSelectionToggleTooltip;

        [Header("Military Force")]
        [SerializeField]
        private UIScrollView scrollview;
        [SerializeField]
        private UITable2D unitItemsTable;
        [SerializeField]
        private PrefabReference unitItemPrefab;
        /// <summary>
        /// Items for all three lists come from this pool and go back to it through
        /// ReleaseUnitItems, which is the only way an item leaves a list.
        /// </summary>
        private Pool<UnitItem_Toggle> unitItemsPool;

        /// <summary>
        /// Contains the unit items that are bound to a valid unit info
        /// </summary>
        private PerformanceList<UnitItem_Toggle> filledUnitItems;
        /// <summary>
        /// Contains the unit items that are not bound to a unit info and that simply indicate that there are empty place in the
        /// military force suite, are bound to the <see cref="UnitItem_Toggle.EmptyState"/> state
        /// </summary>
        private PerformanceList<UnitItem_Toggle> emptyUnitItems;
        /// <summary>
        /// Contains the unit items that are not bound to a unit info and that simply indicate that there are empty place in the
        /// military force suite that are locked (due to era limit for example), are bound to the <see cref="UnitItem_Toggle.LockedState"/> state
        /// </summary>
        private PerformanceList<UnitItem_Toggle> lockedUnitItems;

        /// <summary>
        /// Read from the input bindings in OnPresentationStarted and reset to default in
        /// OnPresentationShuttingDown; CatchNextInputEvent compares incoming keys against them.
        /// </summary>
        private ActionMapDefinition.KeyBinding ctrlActionKeyBinding;
        private ActionMapDefinition.KeyBinding shiftActionKeyBinding;

        /// <summary>
        /// Written by the action callbacks even while the panel is hidden, so OnBeginShow can
        /// restore the toggle from the live modifier state.
        /// </summary>
        private bool isCtrlBehaviorPressed;
        private bool isShiftBehaviorPressed;
        
        /// <summary>
        /// Starts as Invalid (all counts -1) and is filled by the subclass in
        /// RefreshCacheBeforeFreeze; Refresh then reads the selected, empty and locked counts from
        /// it.
        /// </summary>
        protected MilitaryForceCache militaryForceCache = MilitaryForceCache.Invalid;
        /// <summary>
        /// Require to synchronize the multi selection toggle value with the current selected unit
        /// </summary>
        private SimulationEntityGUID lastPickedGuid = SimulationEntityGUID.Zero;
        
        /// <summary>
        /// Returned by the action mapping service and used in OnPresentationShuttingDown to
        /// unsubscribe.
        /// </summary>
        private ActionSubscriptionID multiSelectionCtrlBehaviorID = ActionSubscriptionID.Zero;
        private ActionSubscriptionID multiSelectionShiftBehaviorID = ActionSubscriptionID.Zero;

        public UITransform UnitItemsTable => unitItemsTable.UITransform;

        /// <summary>
        /// Returns true for a key equal to the main or alternate key of either multi-selection
        /// binding, and false for any other key.
        /// </summary>
        public bool CatchNextInputEvent(ref InputEvent inputEvent)
        {
            KeyCode key = (KeyCode)inputEvent.Key;
            if (ctrlActionKeyBinding.KeyCode == key || ctrlActionKeyBinding.AltKeyCode == key
                || shiftActionKeyBinding.KeyCode == key || shiftActionKeyBinding.AltKeyCode == key)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the required height by this component add-up to its parent so that the unit items held by the scrollview are visible in full height
        /// </summary>
        public float GetWantedHeight()
        {
            // Adds the scrollview's vertical offset to the full content height; for example, an
            // offset of 40 and content of 300 gives 340.
            return scrollview.UITransform.Y + scrollview.Content.UITransform.Height;
        }

        public void SelectUnitItem(UnitItem_Toggle sourceUnitItem)
        {
            // Only asks the screen to change its selection; the item's own toggle state follows on
            // the next Refresh through IsUnitSelected.
            militaryForceScreen.SelectUnit(sourceUnitItem.SimulationEntityGUID, true);
        }

        public void UnselectUnitItem(UnitItem_Toggle sourceUnitItem)
        {
            militaryForceScreen.SelectUnit(sourceUnitItem.SimulationEntityGUID, false);
        }

        /// <summary>
        /// Select or Unselect all unit associated unit items
        /// </summary>
        public void SelectAllUnits(bool state)
        {
            // Touches filled items only, since empty and locked items have no unit GUID; the count
            // is read once before the loop.
            for (int numFilledUnitItemsIterator = filledUnitItems.Count, unitItemsIterator = 0; unitItemsIterator < numFilledUnitItemsIterator; ++unitItemsIterator)
            {
                if (state)
                {
                    SelectUnitItem(filledUnitItems.Data[unitItemsIterator]);
                }
                else
                {
                    UnselectUnitItem(filledUnitItems.Data[unitItemsIterator]);
                }
            }
        }

        public virtual void PostLoad(IMilitaryForceScreen militaryForceScreen)
        {
            this.militaryForceScreen = militaryForceScreen;

            // Creates 12 items ahead of use so the first refreshes can take items from the pool.
            unitItemsPool.ReserveItems(12);
        }

        public virtual void PreUnload()
        {
            militaryForceScreen = null;
        }

        public void OnPresentationStarted()
        {
            // Get the shift and ctrl key bindings
            ctrlActionKeyBinding = InputUtils.GetKeyBinding(InputAction.MultiSelectionCtrlBehaviorInputAction);
            shiftActionKeyBinding = InputUtils.GetKeyBinding(InputAction.MultiSelectionShiftBehaviorInputAction);

            IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();

            var multiSelectionCtrlBehaviorActionName = InputAction.MultiSelectionCtrlBehaviorInputAction.ToActionName();
            // The same handler is registered for both Press and Release and tells them apart by
            // the ActionState it receives.
            multiSelectionCtrlBehaviorID = actionMappingService.Subscribe(OnMultiSelectionCtrlAction, multiSelectionCtrlBehaviorActionName, ActionState.Press);
            multiSelectionCtrlBehaviorID = actionMappingService.Subscribe(OnMultiSelectionCtrlAction, multiSelectionCtrlBehaviorActionName, ActionState.Release);

            var multiSelectionShiftBehaviorActionName = InputAction.MultiSelectionShiftBehaviorInputAction.ToActionName();
            multiSelectionShiftBehaviorID = actionMappingService.Subscribe(OnMultiSelectionShiftAction, multiSelectionShiftBehaviorActionName, ActionState.Press);
            multiSelectionShiftBehaviorID = actionMappingService.Subscribe(OnMultiSelectionShiftAction, multiSelectionShiftBehaviorActionName, ActionState.Release);
        }

        public void OnPresentationShuttingDown()
        {
            ctrlActionKeyBinding = default;
            shiftActionKeyBinding = default;

            // Releases the subscriptions through their stored IDs.
            multiSelectionCtrlBehaviorID.Unsubscribe();
            multiSelectionShiftBehaviorID.Unsubscribe();
        }

        public abstract void Bind(TSnapshotData data);
        
        public abstract void Unbind(bool instant = false);

        /// <summary>
        /// Fixed order: the subclass cache is updated first, because the freeze check and every
        /// later step read militaryForceCache.
        /// </summary>
        public void Refresh(TSnapshotData data, in ListOfStruct<UnitInfo> unitInfos)
        {
            RefreshCacheBeforeFreeze(data, unitInfos);
            RefreshBeforeFreeze(data, unitInfos);

            // When frozen, the cache and the pre-freeze hook have run, but all items keep their
            // previous binding and styling.
            if (IsRefreshFrozen(data, unitInfos))
            {
                return;
            }

            // Reset the "lastPickedGuid" if there is no selected unit
            if (militaryForceCache.NumberOfSelectedUnits <= 0)
            {
                lastPickedGuid = SimulationEntityGUID.Zero;
            }
            // Filled items must be refreshed before empty and locked ones, because those place
            // their siblings after filledUnitItems.Count (and locked ones after
            // emptyUnitItems.Count too).
            RefreshMilitaryForceComposition();
            RefreshMultiSelectionToggle();
            RefreshFilledUnitItems(data, unitInfos);
            RefreshEmptyItems();
            RefreshLockedItems();
            RefreshEnded(data, unitInfos);
        }

        /// <summary>
        /// Returns every item of the three lists to the pool from index 0 and drops the shift-range
        /// anchor.
        /// </summary>
        public virtual void Clear()
        {
            ReleaseUnitItems(ref filledUnitItems, 0);
            ReleaseUnitItems(ref emptyUnitItems, 0);
            ReleaseUnitItems(ref lockedUnitItems, 0);

            lastPickedGuid = SimulationEntityGUID.Zero;
        }

        protected override void Load()
        {
            // The table is loaded first because the pool is given it as the parent of the items it
            // creates.
            unitItemsTable.LoadIfNecessary();

            base.Load();

            unitItemsPool.Load(unitItemsTable, unitItemPrefab, LoadUnitItem, UnloadUnitItem);
        }

        protected override void Unload()
        {
            // The pool is unloaded before the base, which runs UnloadUnitItem on its items and
            // detaches their Switch handlers.
            unitItemsPool.Unload();

            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            // The modifier flags may have changed while hidden. If either is held, the toggle is
            // forced on and locked against clicks; otherwise it is switched off and made clickable
            // again.
            base.OnBeginShow(instant);

            // Update the toggle state according to the current input state
            bool stateCtrl = isCtrlBehaviorPressed || isShiftBehaviorPressed;
            multiSelectionToggle.UITransform.InteractiveSelf = !stateCtrl;
            multiSelectionToggle.SetState(stateCtrl, true);
        }

        /// <summary>
        /// Returns the total number of unit item, whatever their mode and state
        /// </summary>
        protected virtual int GetNumberOfUnitItems()
        {
            // Subclasses can override this to count extra items; the base sums the three lists.
            return filledUnitItems.Count + emptyUnitItems.Count + lockedUnitItems.Count;
        }
        
        private void RefreshMilitaryForceComposition()
        {
            // For the local empire the header shows a count over the maximum, for example 5 units
            // out of 8, formatted by FormatRatio and put into the format key. For any other
            // empire, the title key is assigned as it stands.
            if (militaryForceCache.BelongsToLocalEmpire)
            {
                // Force the additional zero, the UL x/y with 0 decimal rounded up is too saturated and the player cannot tell the difference
                // since it is rounded down visually
                string forceCompositionStr = Utils.FormatUtils.FormatRatio(militaryForceCache.NumberOfUnits, militaryForceCache.LocalEmpireMilitaryForceMaximumSize);

                militaryForceCompositionLabel.Text = Utils.TextUtils.Localize(militaryForceCache.PanelHeaderFormatKey, forceCompositionStr);
            }
            else
            {
                militaryForceCompositionLabel.Text = militaryForceCache.PanelHeaderTitleKey;
            }
        }

        private void RefreshMultiSelectionToggle()
        {
            // Builds the tooltip in the shared StringBuilder, cleared first: a base description,
            // then a ctrl paragraph and a shift paragraph, each added only when that action has a
            // non-empty key symbol.
            string actionActivateSymbol = InputUtils.GetActivateOrSelectSymbol();
            string controlActiveSymbol = InputUtils.GetActionSymbol(InputAction.MultiSelectionCtrlBehaviorInputAction);
            string shiftActiveSymbol = InputUtils.GetActionSymbol(InputAction.MultiSelectionShiftBehaviorInputAction);

            Utils.GameUtils.StringBuilder.Clear();
            Utils.GameUtils.StringBuilder.AppendInNewLine(Utils.TextUtils.Localize("%MilitaryForceScreenMultiSelectionToggleDescription"), "\n");

            if (!string.IsNullOrEmpty(controlActiveSymbol))
            {
                string description = Utils.TextUtils.Localize("%MilitaryForceScreenMultiSelectionCtrlBehaviorDescription", controlActiveSymbol, actionActivateSymbol);
                Utils.GameUtils.StringBuilder.AppendInNewLine(description, "\n\n");
            }

            if (!string.IsNullOrEmpty(shiftActiveSymbol))
            {
                string description = Utils.TextUtils.Localize("%MilitaryForceScreenMultiSelectionShiftBehaviorDescription", shiftActiveSymbol, actionActivateSymbol);
                Utils.GameUtils.StringBuilder.AppendInNewLine(description, "\n\n");
            }

            multiSelectionToggleTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
        }

        private void RefreshFilledUnitItems(TSnapshotData data, in ListOfStruct<UnitInfo> unitInfos)
        {
            // Write position: slots before it already hold this refresh's items in unit-info
            // order, and slots from it onward are leftovers from the previous refresh.
            int numExistingUnitItemsIterator = 0;
            bool canSelectUnits = CanSelectUnitsFromCurrentCursor(data);
            // Example with items [A,B,C] and infos [B,D]: B is found at 1, its slot is nulled and
            // it is inserted at 0, giving [B,A,null,C]; D is not found from index 1, so a new item
            // goes to 1, giving [B,D,A,null,C]; the release from 2 returns A and C and removes the
            // three trailing slots, leaving [B,D].
            for (int numArmyUnitInfos = unitInfos.Length, armyUnitsIterator = 0; armyUnitsIterator < numArmyUnitInfos; ++armyUnitsIterator)
            {
                ref UnitInfo unitInfo = ref unitInfos.Data[armyUnitsIterator];
                bool unitSelected = militaryForceScreen.IsUnitSelected(unitInfo.SimulationEntityGUID);
                UnitItem_Toggle fetchedUnitItem;
                // The search starts at the write position, so an item already placed in this pass
                // is never reused twice; a GUID repeated in unitInfos gets a second, newly bound
                // item.
                int existingUnitItemIndex = IndexOfFilledUnitItem(unitInfo.SimulationEntityGUID, numExistingUnitItemsIterator);
                if (existingUnitItemIndex >= 0)
                {
                    fetchedUnitItem = filledUnitItems.Data[existingUnitItemIndex];
                    // Nulls the old slot so the same item is not released or found again when the
                    // leftover range is handled.
                    filledUnitItems.Data[existingUnitItemIndex] = null;
                    // A reused item is refreshed with the veterancy level, while a new item is
                    // bound without it.
                    fetchedUnitItem.Refresh(unitInfo.EmpireIndex, unitInfo.SimulationEntityGUID, unitInfo.UnitDefinitionName, unitInfo.VeterancyLevel);
                }
                else
                {
                    fetchedUnitItem = unitItemsPool.GetOrCreateItem();
                    fetchedUnitItem.Bind(unitInfo.EmpireIndex, unitInfo.SimulationEntityGUID, unitInfo.UnitDefinitionName);
                }

                fetchedUnitItem.SetState(unitSelected);
                RefreshUnitItem(fetchedUnitItem, data, ref unitInfo, unitSelected, canSelectUnits);

                filledUnitItems.Insert(numExistingUnitItemsIterator++, fetchedUnitItem);
            }

            // Releases items for units no longer listed; the null slots left by reuse are skipped
            // but still removed.
            ReleaseUnitItems(ref filledUnitItems, numExistingUnitItemsIterator);

            // Set sibling index of each unit item to reorganize filledUnitItems in the same order as the hierarchy
            for (int i = 0; i < numExistingUnitItemsIterator; ++i)
            {
                filledUnitItems.Data[i].transform.SetSiblingIndex(i);
            }
        }

        private void RefreshEmptyItems()
        {
            int numberOfUnitItems = militaryForceCache.NumberOfEmptyItems;
            int currentNumberOfEmptyItems = emptyUnitItems.Count;

            // Adding requires a positive target above the current count. Any other difference
            // releases down to the target, for example 5 current and 3 wanted releases from index
            // 3, and a target of 0 releases everything.
            bool addEmptyItems = numberOfUnitItems > 0 && numberOfUnitItems > currentNumberOfEmptyItems;
            int numItemsToAddOrRemove = numberOfUnitItems - currentNumberOfEmptyItems;
            if (numItemsToAddOrRemove != 0)
            {
                if (addEmptyItems)
                {
                    for (int i = 0; i < numItemsToAddOrRemove; ++i)
                    {
                        UnitItem_Toggle fetchedUnitItem = unitItemsPool.GetOrCreateItem();
                        fetchedUnitItem.BindAsEmpty();
                        emptyUnitItems.Add(fetchedUnitItem);
                    }
                }
                else
                {
                    ReleaseUnitItems(ref emptyUnitItems, numberOfUnitItems);
                }
            }

            // Set sibling index of each unit item to reorganize emptyItems in the correct order (just after the unit items)
            int numFilledUnitItem = filledUnitItems.Count;
            // Empty items follow the filled ones; with 2 filled items, 4 empty items go to
            // siblings 2 through 5.
            for (int i = 0; i < numberOfUnitItems; ++i)
            {
                emptyUnitItems.Data[i].transform.SetSiblingIndex(i + numFilledUnitItem);
            }
        }

        private void RefreshLockedItems()
        {
            int numberOfUnitItems = militaryForceCache.NumberOfLockedItems;
            int currentNumberOfLockedItems = lockedUnitItems.Count;

            // Same grow-or-shrink rule as empty items, driven by the cache's locked count.
            bool addLockedItems = numberOfUnitItems > 0 && numberOfUnitItems > currentNumberOfLockedItems;
            int numItemsToAddOrRemove = numberOfUnitItems - currentNumberOfLockedItems;
            if (numItemsToAddOrRemove != 0)
            {
                if (addLockedItems)
                {
                    for (int i = 0; i < numItemsToAddOrRemove; ++i)
                    {
                        UnitItem_Toggle fetchedUnitItem = unitItemsPool.GetOrCreateItem();
                        fetchedUnitItem.BindAsLocked();
                        lockedUnitItems.Add(fetchedUnitItem);
                    }
                }
                else
                {
                    ReleaseUnitItems(ref lockedUnitItems, numberOfUnitItems);
                }
            }

            // Set sibling index of each unit item to reorganize lockedItems in the correct order (just after the empty items)
            int numFilledUnitItem = filledUnitItems.Count;
            int numEmptyItems = emptyUnitItems.Count;
            // Locked items come last; with 2 filled and 3 empty items, the first locked item goes
            // to sibling 5.
            for (int i = 0; i < numberOfUnitItems; ++i)
            {
                lockedUnitItems.Data[i].transform.SetSiblingIndex(i + numFilledUnitItem + numEmptyItems);
            }
        }

        private void RefreshUnitItem(UnitItem_Toggle sourceUnitItem, TSnapshotData data, ref UnitInfo unitInfo, bool unitSelected, bool canSelectUnit)
        {
            // Each appendix is optional on the prefab; a missing one returns null and its refresh
            // is skipped.
            sourceUnitItem.Appendix<UnitItemAppendix_HealthGauge>()?.Refresh(unitInfo.HealthRatio, unitInfo.HealthRegen);
            sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.Refresh(unitInfo.SimulationEntityGUID, (int)unitInfo.VeterancyLevel);
            sourceUnitItem.Appendix<UnitItemAppendix_Upgrade>()?.Refresh(unitInfo.EmpireIndex, unitInfo.MercenaryIndex, unitInfo.UpgradeDefinition, unitInfo.UpgradeCost, unitInfo.UpgradeResourceAccessInfo);

            // A health ratio at or below zero counts as dead.
            bool isDead = unitInfo.HealthRatio <= FixedPoint.Zero;
            sourceUnitItem.Appendix<UnitItemAppendix_Dead>()?.Refresh(isDead);

            // Tracks whether any tag was applied; if none was, styles are cleared again with the
            // flag set to true.
            bool needCleanStyleTag = false;
            sourceUnitItem.ClearAdditionalStyles();
            if (isDead)
            {
                sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Dead);
                needCleanStyleTag = true;
            }

            if (unitSelected)
            {
                sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Selected);
                needCleanStyleTag = true;
            }

            /* Looking for if a unit can participate to the given action (order, planner'action)
             *
             * Exemple to explain why this is required: When using the scoop, we want to disable the ones
             * who cannot participate to the action because they cannot reach the pick target
             * (we do not check if a char can reach the targets themselves)
             */
            bool canUnitParticipateToCurrentAction = CanUnitParticipateToCurrentAction(data, ref unitInfo);
            if (!canUnitParticipateToCurrentAction)
            {
                sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Inactive);
                needCleanStyleTag = true;
            }

            if (!needCleanStyleTag)
            {
                sourceUnitItem.ClearAdditionalStyles(true);
            }

            /* Classic Masterpieces rule: If I have my last infantry unit half-injured, and I decide to scoop it, does my
             * Masterpiece is destroyed? The general answer stands about the fact that the player
             * would be able to switch to another infantry squads in that case, because the rule is that when you client
             * is applying an action, you must always assume that everything went fine (as your client cannot know the
             * server status) -> So you can switch to another infantry if your last infantry unit is dead on your screen
             * or is a inactive because it cannot participate to fill the Masterpiece slot
             */
            bool interactableUnit = !isDead && canSelectUnit && canUnitParticipateToCurrentAction;
            sourceUnitItem.SetInteractive(interactableUnit);

            sourceUnitItem.UnitItemTooltipTarget.Refresh(ref unitInfo);

            // Subclass hook, run after the base appendices, tags and interactivity are set.
            SpecificRefreshUnitItem(sourceUnitItem, ref unitInfo);
        }

        /// <summary>
        /// Called from Refresh in this order: cache update, pre-freeze refresh, freeze check, then
        /// per item the participation check and the specific refresh, and finally RefreshEnded.
        /// CanSelectUnitsFromCurrentCursor is asked once per refresh.
        /// </summary>
        protected abstract void RefreshCacheBeforeFreeze(TSnapshotData data, ListOfStruct<UnitInfo> unitInfos);
        protected abstract void RefreshBeforeFreeze(TSnapshotData data, ListOfStruct<UnitInfo> unitInfos);
        protected abstract bool IsRefreshFrozen(TSnapshotData data, ListOfStruct<UnitInfo> unitInfos);
        protected abstract void RefreshEnded(TSnapshotData data, ListOfStruct<UnitInfo> unitInfos);
        protected abstract void SpecificRefreshUnitItem(UnitItem_Toggle sourceUnitItem, ref UnitInfo unitInfo);
        protected abstract bool CanSelectUnitsFromCurrentCursor(TSnapshotData data);
        protected abstract bool CanUnitParticipateToCurrentAction(TSnapshotData data, ref UnitInfo unitInfo);

        /// <summary>
        /// Returns the unit item index in the filledUnitItems performance list source, or -1 if not found
        /// </summary>
        private int IndexOfFilledUnitItem(SimulationEntityGUID unitGUID, int startingIndex = 0)
        {
            int numUnitItems = filledUnitItems.Count;
            for (int unitItemsIterator = startingIndex; unitItemsIterator < numUnitItems; ++unitItemsIterator)
            {
                UnitItem_Toggle fetchedUnitItem = filledUnitItems.Data[unitItemsIterator];
                if (fetchedUnitItem != null && fetchedUnitItem.IsBoundToUnitGUID(unitGUID))
                {
                    return unitItemsIterator;
                }
            }

            return -1;
        }

        /// <summary>
        /// Releases every item from startingIndex on: it hides the item, unbinds it, moves it to
        /// the end of the hierarchy and returns it to the pool.
        /// </summary>
        private void ReleaseUnitItems(ref PerformanceList<UnitItem_Toggle> unitCollection, int startingIndex = 0)
        {
            int numUnitItems = unitCollection.Count;
            for (int unitItemsIterator = startingIndex; unitItemsIterator < numUnitItems; ++unitItemsIterator)
            {
                UnitItem_Toggle fetchedUnitItem = unitCollection.Data[unitItemsIterator];
                if (fetchedUnitItem != null)
                {
                    fetchedUnitItem.UITransform.VisibleSelf = false;

                    fetchedUnitItem.Unbind();

                    //Avoid - for performance reasons - disabling/enabling gameobjects, re-arrange the gameobject at the end of the loading
                    fetchedUnitItem.transform.SetAsLastSibling();

                    unitItemsPool.ReleaseItem(fetchedUnitItem);
                }
            }

            // Null slots are removed along with released items; for example, a count of 5 and a
            // start of 3 removes 2 entries, while a start at or beyond the count removes nothing.
            int numReleasedItems = numUnitItems - startingIndex;
            if (numReleasedItems > 0)
            {
                unitCollection.RemoveRange(startingIndex, numReleasedItems);
            }
        }

        /// <summary>
        /// Pool creation callback: a new item starts hidden, its tooltip is anchored to this panel
        /// and its Switch event routes to UnitItem_Switch.
        /// </summary>
        private void LoadUnitItem(UnitItem_Toggle unitItem)
        {
            unitItem.LoadIfNecessary();

            unitItem.UITransform.VisibleSelf = false;
            unitItem.SetTooltipAnchor(UITransform);
            unitItem.Switch += UnitItem_Switch;
        }

        /// <summary>
        /// Pool unload callback, detaching the Switch handler that LoadUnitItem attached.
        /// </summary>
        private void UnloadUnitItem(UnitItem_Toggle unitItem)
        {
            unitItem.Switch -= UnitItem_Switch;
        }

        private void OnMultiSelectionCtrlAction(ActionDefinition actionDefinition, ActionState actionState)
        {
            // Any state other than Press, including Press_Locked, clears the flag; the flag is
            // written before the Shown check so OnBeginShow sees the latest value.
            bool state = actionState == ActionState.Press;
            isCtrlBehaviorPressed = state;
            if (!Shown)
            {
                return;
            }
            if (actionState == ActionState.Press_Locked) //Do not update the view following a press lock action
            {
                return;
            }
            // While shift is held, the shift handler owns the toggle and ctrl changes leave it as
            // it is.
            if (isShiftBehaviorPressed)
            {
                return;
            }

            // The state is switched, and the switch sound played, only when the toggle actually
            // differs; the toggle stays non-clickable while the modifier is held.
            if (multiSelectionToggle.Toggle.State != state)
            {
                multiSelectionToggle.SetState(state, false);
                multiSelectionToggle.Toggle.TryTriggerAudioEvent(state
                    ? InteractivityEventIdentifiers.SwitchOn
                    : InteractivityEventIdentifiers.SwitchOff);
            }

            multiSelectionToggle.UITransform.InteractiveSelf = !state;
            isCtrlBehaviorPressed = state;
        }

        private void OnMultiSelectionShiftAction(ActionDefinition actionDefinition, ActionState actionState)
        {
            // Mirror of the ctrl handler for shift, deferring to ctrl when it is held.
            bool state = actionState == ActionState.Press;
            isShiftBehaviorPressed = state;
            if (!Shown)
            {
                return;
            }
            if (actionState == ActionState.Press_Locked) //Do not update the view following a press lock action
            {
                return;
            }
            if (isCtrlBehaviorPressed)
            {
                return;
            }

            if (multiSelectionToggle.Toggle.State != state)
            {
                multiSelectionToggle.SetState(state, false);
                multiSelectionToggle.Toggle.TryTriggerAudioEvent(state
                    ? InteractivityEventIdentifiers.SwitchOn
                    : InteractivityEventIdentifiers.SwitchOff);
            }

            multiSelectionToggle.UITransform.InteractiveSelf = !state;
        }

        /// <summary>
        /// Handles a click on an item and decides between god-mode disband, range, additive and
        /// single selection.
        /// </summary>
        private void UnitItem_Switch(UnitItem_Toggle sourceUnitItem, bool state)
        {
            // if ctrl is pressed, with God Mode enabled, allow to squash a unit and not to affect it to the current selection
            if (Presentation.GodMode.Enabled && InputUtils.IsCtrlPressed())
            {
                ArmyCursorSnapshot.Data armySnapshotData = Snapshots.ArmyCursorSnapshot.PresentationData;
                SimulationEntityGUID[] unitGuids = new[] {sourceUnitItem.SimulationEntityGUID};
                SandboxManager.PostOrder(new OrderDisbandUnits(armySnapshotData.EntityGUID, unitGuids), armySnapshotData.EmpireIndex);
                return;
            }
            if (!sourceUnitItem.SimulationEntityGUID.IsValid)
            {
                //Can happen when trying to pick an empty unit item
                return;
            }

            // Both positions come from the screen; an anchor that cannot be found is clamped to 0
            // in the shift branch.
            int lastPickedGuidIndex = militaryForceScreen.IndexOfUnitInfo(lastPickedGuid);
            int unitIndex = militaryForceScreen.IndexOfUnitInfo(sourceUnitItem.SimulationEntityGUID);

            // Range selection over filled items, which RefreshFilledUnitItems keeps in unit-info
            // order. For example, an anchor at 2 and a click at 5 selects items 2 to 5 and
            // unselects all others.
            if (isShiftBehaviorPressed)
            {
                lastPickedGuidIndex = Mathf.Max(0, lastPickedGuidIndex);
                int minIndex = Mathf.Min(lastPickedGuidIndex, unitIndex);
                int maxIndex = Mathf.Max(lastPickedGuidIndex, unitIndex);

                for (int numFilledUnitItems = filledUnitItems.Count, filledUnitItemsIterator = 0; filledUnitItemsIterator < numFilledUnitItems; ++filledUnitItemsIterator)
                {
                    UnitItem_Toggle unitItem = filledUnitItems.Data[filledUnitItemsIterator];

                    if (filledUnitItemsIterator >= minIndex && filledUnitItemsIterator <= maxIndex)
                    {
                        SelectUnitItem(unitItem);
                    }
                    else
                    {
                        UnselectUnitItem(unitItem);
                    }
                }

                // The anchor moves only for a one-item range, for example a click on the anchor
                // itself or on item 0 when there was no anchor.
                if (minIndex == maxIndex)
                {
                    lastPickedGuid = sourceUnitItem.SimulationEntityGUID;
                }
            }
            else if (isCtrlBehaviorPressed || multiSelectionToggle.Toggle.State)
            {
                if (state)
                {
                    lastPickedGuid = sourceUnitItem.SimulationEntityGUID;
                    SelectUnitItem(sourceUnitItem);
                }
                else
                {
                    UnselectUnitItem(sourceUnitItem);
                }
            }
            else
            {
                // Single-selection mode, using the selection count from the last refresh. With 3
                // selected, clicking a selected unit ends with only it selected; with only that
                // unit selected, clicking it leaves nothing selected.
                bool wasSomethingSelected = (militaryForceCache.NumberOfSelectedUnits > 1);
                SelectAllUnits(false);
                if (state || wasSomethingSelected)
                {
                    lastPickedGuid = sourceUnitItem.SimulationEntityGUID;
                    SelectUnitItem(sourceUnitItem);
                }
            }
        }

        /// <summary>
        /// Per-refresh summary of the shown force. A value of -1 marks a count that is unbound or
        /// unknown.
        /// </summary>
        public struct MilitaryForceCache
        {
            public SimulationEntityGUID SimulationEntityGUID;
            public int EmpireIndex;
            public int NumberOfUnits;
            public int NumberOfSelectedUnits;

            // Computed from the army info passed in the snapshot
            public bool BelongsToLocalEmpire;
            public int LocalEmpireMilitaryForceMaximumSize;
            public bool IsMilitaryForceFull;
            public bool ShowPreviewItem;
            public int NumberOfEmptyItems;
            public int NumberOfLockedItems;

            public string PanelHeaderTitleKey;
            public string PanelHeaderFormatKey;

            /// <summary>
            /// Header keys are set once and kept through Unbind; PreUnload empties them.
            /// </summary>
            public void PostLoad(string panelHeaderTitleKey, string panelHeaderFormatKey)
            {
                PanelHeaderTitleKey = panelHeaderTitleKey;
                PanelHeaderFormatKey = panelHeaderFormatKey;
            }

            public void PreUnload()
            {
                PanelHeaderTitleKey = string.Empty;
                PanelHeaderFormatKey = string.Empty;
            }

            public void Bind(in ArmyCursorSnapshot.Data armyData)
            {
                SimulationEntityGUID = armyData.EntityGUID;
            }

            public void Bind(in SquadronCursorSnapshot.Data squadronData)
            {
                SimulationEntityGUID = squadronData.EntityGUID;
            }

            /// <summary>
            /// Writes the same values as Invalid but leaves the header keys.
            /// </summary>
            public void Unbind()
            {
                SimulationEntityGUID = SimulationEntityGUID.Zero;
                EmpireIndex = -1;
                NumberOfUnits = -1;
                NumberOfSelectedUnits = -1;
                BelongsToLocalEmpire = false;
                LocalEmpireMilitaryForceMaximumSize = -1;
                IsMilitaryForceFull = false;
                ShowPreviewItem = false;
                NumberOfEmptyItems = -1;
                NumberOfLockedItems = -1;
            }

            public void Refresh(in ArmyCursorSnapshot.Data armyData, in ListOfStruct<UnitInfo> unitInfos)
            {
                ref readonly EmpireInfo localEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

                EmpireIndex = armyData.EmpireIndex;
                NumberOfUnits = unitInfos.Length;
                // Set to -1 when the current cursor is not an army cursor.
                NumberOfSelectedUnits = Presentation.Presentation.PresentationCursorController.CurrentCursor is Presentation.BaseArmyCursor
                    armyCursor ? armyCursor.SelectedUnitCount : -1;

                BelongsToLocalEmpire = localEmpireInfo.EmpireIndex == armyData.EmpireIndex;
                // The maximum comes from the local empire, not from the empire that owns the shown
                // army.
                LocalEmpireMilitaryForceMaximumSize = (int)localEmpireInfo.ArmyMaximumSize;
                IsMilitaryForceFull = NumberOfUnits >= LocalEmpireMilitaryForceMaximumSize;

                // A nomadic, non-full army of the local empire shows a preview item that takes one
                // empty slot. For example, a maximum of 8 with 5 units gives 3 empty slots,
                // reduced to 2; with 8 units there are 0 empty slots and no preview.
                ShowPreviewItem = armyData.IsNomadic && BelongsToLocalEmpire && !IsMilitaryForceFull;
                NumberOfEmptyItems = Mathf.Max(0, LocalEmpireMilitaryForceMaximumSize - NumberOfUnits);

                if (ShowPreviewItem)
                {
                    NumberOfEmptyItems--;
                }

                // One locked slot is shown for the local empire's own force once it is past the
                // first era; otherwise none.
                bool showLockItem = BelongsToLocalEmpire && !Utils.GameUtils.IsLocalEmpireInFirstEra();
                NumberOfLockedItems = showLockItem ? 1 : 0;
            }

            /// <summary>
            /// Squadron variant: the preview is never shown and no locked slots are added, but the
            /// maximum still comes from the local empire's army size.
            /// </summary>
            public void Refresh(in SquadronCursorSnapshot.Data squadronData, in ListOfStruct<UnitInfo> unitInfos)
            {
                ref readonly EmpireInfo localEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

                EmpireIndex = squadronData.EmpireIndex;
                NumberOfUnits = unitInfos.Length;
                NumberOfSelectedUnits = Presentation.Presentation.PresentationCursorController.CurrentCursor is Presentation.BaseSquadronCursor squadronCursor ?
                    squadronCursor.SelectedUnitCount : -1;

                BelongsToLocalEmpire = localEmpireInfo.EmpireIndex == squadronData.EmpireIndex;
                LocalEmpireMilitaryForceMaximumSize = (int)localEmpireInfo.ArmyMaximumSize;
                IsMilitaryForceFull = NumberOfUnits >= LocalEmpireMilitaryForceMaximumSize;

                ShowPreviewItem = false;
                NumberOfEmptyItems = Mathf.Max(0, LocalEmpireMilitaryForceMaximumSize - NumberOfUnits);

                if (ShowPreviewItem)
                {
                    NumberOfEmptyItems--;
                }

                NumberOfLockedItems = 0;
            }

            /// <summary>
            /// Initial value of the panel's cache: all counts -1 and no GUID; the header keys are
            /// left at null.
            /// </summary>
            public static readonly MilitaryForceCache Invalid = new MilitaryForceCache
            {
                SimulationEntityGUID = SimulationEntityGUID.Zero,
                EmpireIndex = -1,
                NumberOfUnits = -1,
                NumberOfSelectedUnits = -1,
                BelongsToLocalEmpire = false,
                LocalEmpireMilitaryForceMaximumSize = -1,
                IsMilitaryForceFull = false,
                ShowPreviewItem = false,
                NumberOfEmptyItems = -1,
                NumberOfLockedItems = -1,
            };
        }
    }
}
