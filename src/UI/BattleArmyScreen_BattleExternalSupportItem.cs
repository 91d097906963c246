/*
 * Shows one external battle support entity as a panel row: a header with its name, combat
 * strength, upkeep and unit count; three strike buttons; and a collapsible grid of unit toggles.
 * Load hooks the inner controls, PostLoad supplies the screen and panel interfaces and sets up the
 * unit item pool, and PreUnload and Unload undo these. Bind, then repeated Refresh calls, rebuild
 * the grid from the support data, reusing existing unit items matched by unit GUID. Unit toggle
 * clicks are turned into single, Ctrl or Shift range selections through the external support
 * panel, which also owns the selection state.
 */
using Cyrotor.Graphics.Presentation;
using Cyrotor.Graphics.Tooltip;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Controls;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BattleArmyScreen_BattleExternalSupportItem : UIComponent
    {
        /// <summary>
        /// Passed as the hiding flags to the bombard button's Bind; the army and squadron buttons
        /// take different flag types, so each kind has its own value.
        /// </summary>
        private static readonly ArmyActionFailureFlags DefaultHidingFailureFlags = (ArmyActionFailureFlags)(ArmyActionFailureFlags_Part1)35184372088834L;
        /// <summary>
        /// Passed as the hiding flags to both squadron buttons (air strike and missile strike) in
        /// Bind.
        /// </summary>
        private static readonly SquadronActionFailureFlags DefaultHidingFailureFlagsSquadron = ((SquadronActionFailureFlags)16386L);

        [SerializeField]
        public UITransform UnitManagementPanelAnchor;

        [Header("Header")]
        [SerializeField]
        private UITable1D headerLayout;

        [SerializeField]
        private UILabel externalSupportTitleLabel;

        [SerializeField]
        private MilitarySingleStatItem combatStrengthSingleStatItem;

        [SerializeField]
        private MilitarySingleStatItem upkeepStatItem;

        [SerializeField]
        private global::Cyrotor.UI.Renderers.UIAbstractImage numberOfUnitsIcon;

        [SerializeField]
        private UILabel numberOfUnitsLabel;

        /// <summary>
        /// One object, filled in Bind and passed to the unit count tooltip as both of its targets.
        /// </summary>
        [NonSerialized]
        private TitleAndDescription numberOfUnitsTooltipTarget = new TitleAndDescription();

        [SerializeField]
        private UITooltip numberOfUnitsTooltip;

        [SerializeField]
        private UIButton centerCameraToButton;

        [SerializeField]
        private UITooltip centerCameraToButtonTooltip;

        [SerializeField]
        private UIToggle expandToggle;

        [SerializeField]
        private UITooltip expandToggleTooltip;

        [Header("Actions")]
        [SerializeField]
        private ArmyActionItem_Button bombardWithFirstAvailableUnitButton;

        [SerializeField]
        private SquadronActionItem_Button airStrikeWithAllUnitsButton;

        [SerializeField]
        private SquadronActionItem_Button missileStrikeWithFirstAvailableUnitButton;

        [Header("UnitsScrollView")]
        [SerializeField]
        private UITransform scrollViewAndManagementPanelGroup;

        [SerializeField]
        private UIShowable unitsScrollviewShowable;

        [SerializeField]
        private PrefabReference unitItemPrefab;

        [SerializeField]
        private UITable2D unitItemsTable;

        [Header("Others")]
        [SerializeField]
        private StyleAdditionalTagListeners styleAdditionalTagListeners;

        [SerializeField]
        private UIAnimatorComponent showUnitsAnimatorComponent;

        [SerializeField]
        private UIAnimatorComponent hideUnitsAnimatorComponent;

        /// <summary>
        /// Set by Bind and Refresh and reset to default by Unbind; every header, action and
        /// selection call reads its EntityGuid.
        /// </summary>
        private BattleExternalSupport battleExternalSupportInfo;

        /// <summary>
        /// Set up in PostLoad with LoadUnitItem and UnloadUnitItem as callbacks, and torn down in
        /// PreUnload.
        /// </summary>
        private Helpers.Pool<UnitItem_Toggle> unitItemsPool;

        /// <summary>
        /// Anchor for Shift range selection. Zero means no anchor, so IndexOfUnitItem returns -1
        /// and the range starts at index 0.
        /// </summary>
        private SimulationEntityGUID lastPickedGuid = SimulationEntityGUID.Zero;

        /// <summary>
        /// Holds only the units with a valid GUID, rebuilt from the support info by
        /// FillBattleExternalUnitInfos at each Refresh.
        /// </summary>
        private ListOfStruct<BattleExternalUnit> workingBattleExternalUnitInfos = new ListOfStruct<BattleExternalUnit>();

        /// <summary>
        /// Displayed unit items in grid order. During RefreshUnitItems, matched slots are set to
        /// null for a while, and ReleaseUnitItems skips those slots.
        /// </summary>
        private List<UnitItem_Toggle> currentUnitItems = new List<UnitItem_Toggle>();

        private Helpers.GameUtils.ComparersUtils.BattleReportUnitInfoComparer battleReportUnitInfoComparer = new Helpers.GameUtils.ComparersUtils.BattleReportUnitInfoComparer();

        /// <summary>
        /// Both interfaces are given in PostLoad and cleared in PreUnload; Bind, Refresh and the
        /// click handlers need them to be set.
        /// </summary>
        private IBattleArmyScreen battleArmyScreen;

        private IExternalSupportPanel externalSupportPanel;

        public UITable2D UnitItemsTable
        {
            get
            {
                return unitItemsTable;
            }
        }

        /// <summary>
        /// Returns a reference, so callers read and write the stored support info directly.
        /// </summary>
        public ref BattleExternalSupport BattleExternalSupportInfo
        {
            get
            {
                return ref battleExternalSupportInfo;
            }
        }

        /// <summary>
        /// True only while the showable reports Shown.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return unitsScrollviewShowable.Shown;
            }
        }

        /// <summary>
        /// Sets the height animation range from the scrollview's current height, so an animation
        /// that is cut off midway goes on from where it stopped. Expanding animates up to the
        /// height that fits all items. Collapsing animates down to zero and clears this entity's
        /// unit selection. Both the toggle and the panel's own expand toggle are then resynced.
        /// </summary>
        public void ExpandUnitsScrollview(bool expand, bool instant = false)
        {
            if (expand)
            {
                float scrollviewPreferredHeight = GetScrollviewPreferredHeight();
                IUIAnimationItem<float> showHeightItem = showUnitsAnimatorComponent.FindItem<float>(ItemIdentifiers.Height);
                showHeightItem.Min = ((UIComponent)unitsScrollviewShowable).UITransform.Height;
                showHeightItem.Max = scrollviewPreferredHeight;
            }
            else
            {
                IUIAnimationItem<float> hideHeightItem = hideUnitsAnimatorComponent.FindItem<float>(ItemIdentifiers.Height);
                hideHeightItem.Min = ((UIComponent)unitsScrollviewShowable).UITransform.Height;
                hideHeightItem.Max = 0f;
                externalSupportPanel.UnselectAll(battleExternalSupportInfo.EntityGuid);
            }
            unitsScrollviewShowable.UpdateVisibility(expand, instant);
            RefreshExpandToggle();
            externalSupportPanel.RefreshExpandToggle();
        }

        /// <summary>
        /// Must run before Bind, because Refresh and the click handlers use the screen and panel
        /// set here. Six unit items are reserved in the pool up front.
        /// </summary>
        public void PostLoad(IBattleArmyScreen battleArmyScreen, IExternalSupportPanel externalSupportPanel)
        {
            this.battleArmyScreen = battleArmyScreen;
            this.externalSupportPanel = externalSupportPanel;
            unitItemsPool.Load(unitItemsTable, unitItemPrefab, LoadUnitItem, UnloadUnitItem);
            unitItemsPool.ReserveItems(6);
            bombardWithFirstAvailableUnitButton.LeftClick += BombardWithFirstAvailableUnitButton_LeftClick;
            airStrikeWithAllUnitsButton.LeftClick += AirStrikeWithAllUnitsButton_LeftClick;
            missileStrikeWithFirstAvailableUnitButton.LeftClick += MissileStrikeWithFirstAvailableUnitButton_LeftClick;
            scrollViewAndManagementPanelGroup.PositionOrSizeChange += ScrollViewAndManagementPanelGroup_PositionOrSizeChange;
        }

        /// <summary>
        /// Releases all unit items before the pool is unloaded, so every item goes back to the pool
        /// first.
        /// </summary>
        public void PreUnload()
        {
            battleArmyScreen = null;
            externalSupportPanel = null;
            ReleaseUnitItems();
            bombardWithFirstAvailableUnitButton.LeftClick -= BombardWithFirstAvailableUnitButton_LeftClick;
            airStrikeWithAllUnitsButton.LeftClick -= AirStrikeWithAllUnitsButton_LeftClick;
            missileStrikeWithFirstAvailableUnitButton.LeftClick -= MissileStrikeWithFirstAvailableUnitButton_LeftClick;
            scrollViewAndManagementPanelGroup.PositionOrSizeChange -= ScrollViewAndManagementPanelGroup_PositionOrSizeChange;
            unitItemsPool.Unload();
        }

        /// <summary>
        /// Each button is bound to its action type with the default hiding flags before Refresh
        /// updates its visibility and failures.
        /// </summary>
        public void Bind(SimulationEntityGUID battleGUID, BattleExternalSupportSnapshot.Data externalSupportData, ref BattleExternalSupport battleExternalSupportInfo)
        {
            this.battleExternalSupportInfo = battleExternalSupportInfo;
            combatStrengthSingleStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.CombatStrength, UIArmySingleStats.CombatStrength);
            upkeepStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.Upkeep, UIArmySingleStats.Upkeep_Land);
            // If no mapper exists for ArmySize, the icon falls back to UITexture.None and the
            // tooltip shows error text.
            UIMapper armySizeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIArmySingleStats.ArmySize);
            numberOfUnitsIcon.Texture = armySizeMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
            this.numberOfUnitsTooltipTarget.Title = armySizeMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            this.numberOfUnitsTooltipTarget.Description = armySizeMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper relating to UIArmySingleStats Value: '" + UIArmySingleStats.ArmySize.ToString() + "' of Type: 'SingleStatsArmy'");
            this.numberOfUnitsTooltipTarget.DebugInfo = "Enum Value: '" + UIArmySingleStats.ArmySize.ToString() + "' of Type: 'UIArmySingleStats'";
            numberOfUnitsTooltip.Bind(TooltipUtils.TitleAndDescription, this.numberOfUnitsTooltipTarget, this.numberOfUnitsTooltipTarget);
            bombardWithFirstAvailableUnitButton.Bind(ArmyActionType.Bombard, ActionItemTooltipAutoFill.All, default(ArmyActionFailureFlags), DefaultHidingFailureFlags);
            airStrikeWithAllUnitsButton.Bind(SquadronActionType.AirStrike, ActionItemTooltipAutoFill.All, (SquadronActionFailureFlags)0L, DefaultHidingFailureFlagsSquadron);
            missileStrikeWithFirstAvailableUnitButton.Bind(SquadronActionType.MissileStrike, ActionItemTooltipAutoFill.All, (SquadronActionFailureFlags)0L, DefaultHidingFailureFlagsSquadron);
            Refresh(externalSupportData, ref this.battleExternalSupportInfo);
            // Shown instantly with no animation. Then the height is set straight to the preferred
            // height, which depends on the items Refresh has just placed, so this order is needed.
            unitsScrollviewShowable.Show(instant: true);
            RefreshExpandToggle();
            ((UIComponent)unitsScrollviewShowable).UITransform.Height = GetScrollviewPreferredHeight();
            UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Clears the shift anchor and this entity's selection before the support info is reset,
        /// because UnselectAll still needs the current EntityGuid.
        /// </summary>
        public void Unbind()
        {
            lastPickedGuid = SimulationEntityGUID.Zero;
            externalSupportPanel.UnselectAll(battleExternalSupportInfo.EntityGuid);
            UITransform.VisibleSelf = false;
            battleExternalSupportInfo = default(BattleExternalSupport);
            bombardWithFirstAvailableUnitButton.Unbind();
            airStrikeWithAllUnitsButton.Unbind();
            missileStrikeWithFirstAvailableUnitButton.Unbind();
            combatStrengthSingleStatItem.Unbind();
            upkeepStatItem.Unbind();
        }

        /// <summary>
        /// Clears the shift anchor when the panel's selection belongs to another entity or is
        /// empty, so a Shift click cannot range from a stale unit. The order matters: the working
        /// list is filled before the grid is rebuilt, and the grid is rebuilt before the header,
        /// because the header's unit count reads currentUnitItems. The header layout is arranged
        /// last, after its content has changed.
        /// </summary>
        public void Refresh(BattleExternalSupportSnapshot.Data externalSupportData, ref BattleExternalSupport battleExternalSupportInfo)
        {
            if (externalSupportData.SelectedCollectionGUID != battleExternalSupportInfo.EntityGuid || externalSupportData.SelectedUnitCount <= 0)
            {
                lastPickedGuid = SimulationEntityGUID.Zero;
            }
            this.battleExternalSupportInfo = battleExternalSupportInfo;
            FillBattleExternalUnitInfos();
            RefreshUnitItems();
            RefreshHeader();
            RefreshAdditionalTags();
            // The action infos come from the ref parameter, which shadows the field of the same
            // name.
            RefreshArmyActionButton(bombardWithFirstAvailableUnitButton, ref battleExternalSupportInfo.BombardAction);
            RefreshSquadronActionButton(airStrikeWithAllUnitsButton, ref battleExternalSupportInfo.AirStrikeAction);
            RefreshSquadronActionButton(missileStrikeWithFirstAvailableUnitButton, ref battleExternalSupportInfo.MissileStrikeAction);
            ((UILayout)headerLayout).ArrangeChildren();
        }

        public void SetTooltipAnchor(UITransform anchor, UITooltipAnchorMode anchorMode)
        {
            combatStrengthSingleStatItem.SetTooltipAnchor(anchor, anchorMode);
            upkeepStatItem.SetTooltipAnchor(anchor, anchorMode);
            numberOfUnitsTooltip.Anchor = anchor;
            numberOfUnitsTooltip.AnchorMode = anchorMode;
            centerCameraToButtonTooltip.Anchor = anchor;
            centerCameraToButtonTooltip.AnchorMode = anchorMode;
            expandToggleTooltip.Anchor = anchor;
            expandToggleTooltip.AnchorMode = anchorMode;
        }

        protected override void Load()
        {
            centerCameraToButton.LoadIfNecessary();
            expandToggle.LoadIfNecessary();
            base.Load();
            centerCameraToButton.LeftClick += CenterCameraToButton_LeftClick;
            expandToggle.Switch += ExpandToggle_Switch;
            styleAdditionalTagListeners.Reload();
            unitsScrollviewShowable.VisibilityChange += UnitsScrollviewShowable_VisibilityChange;
        }

        protected override void Unload()
        {
            centerCameraToButton.LeftClick -= CenterCameraToButton_LeftClick;
            expandToggle.Switch -= ExpandToggle_Switch;
            styleAdditionalTagListeners.Unload();
            unitsScrollviewShowable.VisibilityChange -= UnitsScrollviewShowable_VisibilityChange;
            base.Unload();
        }

        /// <summary>
        /// Skips units whose GUID is invalid, so every entry in the working list has a valid GUID.
        /// </summary>
        private void FillBattleExternalUnitInfos()
        {
            workingBattleExternalUnitInfos.Clear();
            int unitCount = battleExternalSupportInfo.UnitCount;
            for (int i = 0; i < unitCount; i++)
            {
                ref BattleExternalUnit externalUnit = ref battleExternalSupportInfo.Units[i];
                if (externalUnit.UnitGuid.IsValid)
                {
                    workingBattleExternalUnitInfos.Add(ref externalUnit);
                }
            }
        }

        private void RefreshHeader()
        {
            // The upkeep stat is refreshed only when ShouldShowMoneyUpkeep makes it visible for
            // this empire; otherwise it is hidden and left as it was.
            externalSupportTitleLabel.Text = battleExternalSupportInfo.EntityName;
            combatStrengthSingleStatItem.Refresh(battleExternalSupportInfo.EntityGuid, SimulationEntityGUID.Zero, battleExternalSupportInfo.CombatStrength);
            numberOfUnitsLabel.Text = currentUnitItems.Count.ToString();
            upkeepStatItem.UITransform.VisibleSelf = Utils.GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(battleExternalSupportInfo.EmpireIndex);
            if (upkeepStatItem.UITransform.VisibleSelf)
            {
                upkeepStatItem.Refresh(battleExternalSupportInfo.EntityGuid, SimulationEntityGUID.Zero, battleExternalSupportInfo.Upkeep);
            }
        }

        private void RefreshArmyActionButton(ArmyActionItem_Button button, ref ArmyActionInfo armyActionInfo)
        {
            // When UpdateVisibility returns false the rest is skipped, so hidden buttons keep
            // their old state.
            if (!button.UpdateVisibility(armyActionInfo.ArmyAction, armyActionInfo.FailureFlags, ref armyActionInfo.ActionUnlockInfo))
            {
                return;
            }
            // Appendices are optional on a button; a missing one is skipped through the
            // null-conditional call.
            button.Appendix<ActionItem_ActivationFeedback>()?.Refresh(battleArmyScreen.IsExternalEntitySelected(battleExternalSupportInfo.EntityGuid));
            button.Appendix<ActionItem_AvailableUnits>()?.Refresh(armyActionInfo.AvailableUnitsCount, battleExternalSupportInfo.UnitCount);
            button.SetInteractive(armyActionInfo.IsValid);
            button.SetFailures(ref armyActionInfo.FailureFlags, ref armyActionInfo.ActionUnlockInfo);
        }

        private void RefreshSquadronActionButton(SquadronActionItem_Button button, ref SquadronActionInfo squadronActionInfo)
        {
            if (!button.UpdateVisibility(squadronActionInfo.FailureFlags))
            {
                return;
            }
            // Same steps as the army button, but squadron visibility and failures depend only on
            // the failure flags.
            button.Appendix<ActionItem_ActivationFeedback>()?.Refresh(battleArmyScreen.IsExternalEntitySelected(battleExternalSupportInfo.EntityGuid));
            button.Appendix<ActionItem_AvailableUnits>()?.Refresh(squadronActionInfo.AvailableUnitsCount, battleExternalSupportInfo.UnitCount);
            button.SetInteractive(squadronActionInfo.IsValid);
            button.SetFailures(squadronActionInfo.FailureFlags);
        }

        private void RefreshAdditionalTags()
        {
            // Tags are cleared and rebuilt each time, so Highlighted disappears once the entity is
            // no longer selected.
            styleAdditionalTagListeners.ClearTags();
            if (battleArmyScreen.IsExternalEntitySelected(battleExternalSupportInfo.EntityGuid))
            {
                styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted);
            }
            styleAdditionalTagListeners.ApplyTags();
        }

        private void RefreshExpandToggle()
        {
            bool shown = unitsScrollviewShowable.Shown;
            // The tooltip and toggle state follow the showable, not the toggle, so they stay right
            // when ExpandUnitsScrollview is called from code.
            expandToggleTooltip.Message = (shown ? "%ParticipantItemReduceTitle" : "%ParticipantItemExpandTitle");
            expandToggle.State = shown;
        }

        /// <summary>
        /// Reuses items by GUID. For each unit, it searches only from placedCount onward, takes a
        /// match out by nulling its slot, and inserts the item at placedCount. Whatever is left
        /// from placedCount onward is released. Example: current [A,B,C] and new [B,D]. B is found
        /// at index 1, giving [B,A,null,C]. D is new, giving [B,D,A,null,C]. The release from index
        /// 2 frees A and C, which leaves [B,D].
        /// </summary>
        private void RefreshUnitItems()
        {
            int unitCount = workingBattleExternalUnitInfos?.Length ?? 0;
            int placedCount = 0;
            for (int i = 0; i < unitCount; i++)
            {
                ref BattleExternalUnit battleExternalUnitInfo = ref workingBattleExternalUnitInfos.Data[i];
                if (battleExternalUnitInfo.UnitGuid.IsValid)
                {
                    UnitItem_Toggle unitItem = null;
                    int existingIndex = IndexOfUnitItem(battleExternalUnitInfo.UnitGuid, placedCount);
                    if (existingIndex >= 0)
                    {
                        unitItem = currentUnitItems[existingIndex];
                        currentUnitItems[existingIndex] = null;
                        RefreshUnitItem(unitItem, ref battleExternalUnitInfo);
                    }
                    else
                    {
                        unitItem = unitItemsPool.GetOrCreateItem();
                        unitItem.Bind(battleExternalUnitInfo.EmpireIndex, battleExternalUnitInfo.UnitGuid, battleExternalUnitInfo.UnitDefinition);
                        RefreshUnitItem(unitItem, ref battleExternalUnitInfo);
                    }
                    currentUnitItems.Insert(placedCount++, unitItem);
                }
            }
            ReleaseUnitItems(placedCount);
            // The working list holds only valid GUIDs, so placedCount equals unitCount here, and
            // every index maps to an item that was placed.
            for (int j = 0; j < unitCount; j++)
            {
                currentUnitItems[j].transform.SetSiblingIndex(j);
            }
        }

        private void RefreshUnitItem(UnitItem_Toggle sourceUnitItem, ref BattleExternalUnit battleExternalUnitInfo)
        {
            sourceUnitItem.Refresh(battleExternalUnitInfo.EmpireIndex, battleExternalUnitInfo.UnitGuid, battleExternalUnitInfo.UnitDefinition, battleExternalUnitInfo.VeterancyLevel);
            sourceUnitItem.Appendix<UnitItemAppendix_HealthGauge>()?.Refresh(battleExternalUnitInfo.HealthRatio, FixedPoint.Zero);
            // Selection is read from the battle screen each time; the Selected tag and toggle
            // state are reset and then set again, so a deselected unit drops its styling.
            sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.Refresh(battleExternalUnitInfo.UnitGuid, (int)battleExternalUnitInfo.VeterancyLevel);
            sourceUnitItem.UnitItemTooltipTarget.Refresh(ref battleExternalUnitInfo);
            bool isSelected = battleArmyScreen.IsExternalEntitySelected(battleExternalUnitInfo.UnitGuid);
            sourceUnitItem.ClearAdditionalStyles();
            if (isSelected)
            {
                sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Selected);
            }
            sourceUnitItem.SetState(isSelected);
        }

        /// <summary>
        /// With the default start of zero it releases every item. Null slots, which were reused
        /// items during RefreshUnitItems, are skipped, and then the whole tail is removed from the
        /// list.
        /// </summary>
        private void ReleaseUnitItems(int startIndex = 0)
        {
            int count = currentUnitItems.Count;
            for (int i = startIndex; i < count; i++)
            {
                if (currentUnitItems[i] != null)
                {
                    unitItemsPool.ReleaseItem(currentUnitItems[i]);
                    currentUnitItems[i].Unbind();
                }
            }
            currentUnitItems.RemoveRange(startIndex, count - startIndex);
        }

        /// <summary>
        /// The start index lets RefreshUnitItems skip items already placed. Null slots never match,
        /// and the method returns -1 when nothing is found.
        /// </summary>
        private int IndexOfUnitItem(SimulationEntityGUID entityGUID, int startIndex = 0)
        {
            int count = currentUnitItems.Count;
            for (int i = startIndex; i < count; i++)
            {
                UnitItem2 unitItem = currentUnitItems[i];
                if (unitItem != null && unitItem.IsBoundToUnitGUID(entityGUID))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Pool callback for each created item: it anchors the item's tooltip to this component and
        /// routes its toggle to the selection handler.
        /// </summary>
        private void LoadUnitItem(UnitItem_Toggle item)
        {
            item.SetTooltipAnchor(UITransform);
            item.Switch += UnitItem_Toggle_Switch;
        }

        private void UnloadUnitItem(UnitItem_Toggle item)
        {
            item.SetTooltipAnchor(null);
            item.Switch -= UnitItem_Toggle_Switch;
        }

        private void ExpandToggle_Switch(IUIToggle toggle, bool state)
        {
            ExpandUnitsScrollview(state);
        }

        /// <summary>
        /// The number of lines is the item count divided by unitItemsTable.FixedLinesCount, rounded
        /// up. Example: 7 items with FixedLinesCount 3 give 2 full lines plus 1, so 3 lines, and
        /// the height is 3 item heights plus 2 spacings plus twice the margin. Every item is taken
        /// to have the first item's height.
        /// </summary>
        private float GetScrollviewPreferredHeight()
        {
            int itemCount = currentUnitItems.Count;
            if (itemCount == 0)
            {
                return 0f;
            }
            int lineCount = itemCount / unitItemsTable.FixedLinesCount;
            if (itemCount % unitItemsTable.FixedLinesCount > 0)
            {
                lineCount++;
            }
            return (float)lineCount * currentUnitItems[0].UITransform.Height + (float)(lineCount - 1) * unitItemsTable.VerticalSpacing + 2f * unitItemsTable.VerticalMargin;
        }

        private void CenterCameraToButton_LeftClick(IUIButton button)
        {
            // A tile index of zero or less makes the click do nothing.
            if (battleExternalSupportInfo.TileIndex <= 0)
            {
                return;
            }
            // Centres the tile on screen and keeps the camera's current zoom ratio.
            UnityEngine.Vector2 normalizedWorldScreenPosition = new UnityEngine.Vector2(0.5f, 0.5f);
            WorldPosition worldPosition = new WorldPosition(battleExternalSupportInfo.TileIndex);
            if (worldPosition.IsWorldPositionValid())
            {
                Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, normalizedWorldScreenPosition, Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio, 1f);
            }
        }

        private void UnitItem_Toggle_Switch(UnitItem_Toggle sourceUnitItem, bool state)
        {
            if (!sourceUnitItem.SimulationEntityGUID.IsValid)
            {
                return;
            }
            // Both indices are positions in currentUnitItems; with no anchor, anchorIndex is -1.
            int anchorIndex = IndexOfUnitItem(lastPickedGuid);
            int clickedIndex = IndexOfUnitItem(sourceUnitItem.SimulationEntityGUID);
            if (externalSupportPanel.IsShiftBehaviorActivated)
            {
                // Shift selects the inclusive range between the anchor (index 0 when none) and the
                // clicked item, and unselects every other item. Example: anchor at 3 and click at
                // 1 select items 1 to 3. The anchor moves only when the range is a single item.
                anchorIndex = UnityEngine.Mathf.Max(0, anchorIndex);
                int rangeStart = UnityEngine.Mathf.Min(anchorIndex, clickedIndex);
                int rangeEnd = UnityEngine.Mathf.Max(anchorIndex, clickedIndex);
                int count = currentUnitItems.Count;
                for (int i = 0; i < count; i++)
                {
                    UnitItem_Toggle unitItem = currentUnitItems[i];
                    if (i >= rangeStart && i <= rangeEnd)
                    {
                        externalSupportPanel.SelectUnitItem(unitItem, battleExternalSupportInfo.EntityGuid);
                    }
                    else
                    {
                        externalSupportPanel.UnselectUnitItem(unitItem, battleExternalSupportInfo.EntityGuid);
                    }
                }
                if (rangeStart == rangeEnd)
                {
                    lastPickedGuid = sourceUnitItem.SimulationEntityGUID;
                    return;
                }
            }
            else
            {
                // Ctrl adds or removes only the clicked item. Only adding moves the anchor.
                if (externalSupportPanel.IsCtrlBehaviorActivated)
                {
                    if (state)
                    {
                        lastPickedGuid = sourceUnitItem.SimulationEntityGUID;
                        externalSupportPanel.SelectUnitItem(sourceUnitItem, battleExternalSupportInfo.EntityGuid);
                    }
                    else
                    {
                        externalSupportPanel.UnselectUnitItem(sourceUnitItem, battleExternalSupportInfo.EntityGuid);
                    }
                    return;
                }
                // The count is read before UnselectAll clears it. A plain click clears the
                // selection, then selects the clicked item if it was toggled on, or if several
                // units were selected. So clicking one of many selected units keeps just that one
                // instead of clearing all of them.
                bool hadMultipleSelected = Snapshots.BattleExternalSupportSnapshot.PresentationData.SelectedUnitCount > 1;
                externalSupportPanel.UnselectAll(battleExternalSupportInfo.EntityGuid);
                if (state || hadMultipleSelected)
                {
                    lastPickedGuid = sourceUnitItem.SimulationEntityGUID;
                    externalSupportPanel.SelectUnitItem(sourceUnitItem, battleExternalSupportInfo.EntityGuid);
                }
            }
        }

        /// <summary>
        /// All three strike buttons do the same thing: they ask the screen to switch to this
        /// entity's targeting cursor when needed.
        /// </summary>
        private void BombardWithFirstAvailableUnitButton_LeftClick()
        {
            battleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(battleExternalSupportInfo.EntityGuid);
        }

        private void AirStrikeWithAllUnitsButton_LeftClick()
        {
            battleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(battleExternalSupportInfo.EntityGuid);
        }

        private void MissileStrikeWithFirstAvailableUnitButton_LeftClick()
        {
            battleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(battleExternalSupportInfo.EntityGuid);
        }

        /// <summary>
        /// On a size change, this component's height is set so it reaches the bottom of the group,
        /// which is the group's Y plus its height. Position-only changes are ignored.
        /// </summary>
        private void ScrollViewAndManagementPanelGroup_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                UITransform.Height = ((UIComponent)scrollViewAndManagementPanelGroup).UITransform.Y + scrollViewAndManagementPanelGroup.Height;
            }
        }

        /// <summary>
        /// Auto-resize is on only in the Shown state; in every other state, including transitions,
        /// it is turned off.
        /// </summary>
        private void UnitsScrollviewShowable_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
        {
            if (newState == UIAbstractShowable.VisibilityState.Shown)
            {
                unitItemsTable.AutoResize = true;
                return;
            }
            unitItemsTable.AutoResize = false;
        }
    }
}
