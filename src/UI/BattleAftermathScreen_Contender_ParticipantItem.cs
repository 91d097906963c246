/*
 * Drives one participant's row on the battle aftermath screen. The header shows the name, combat
 * strength, upkeep, a unit-count ratio, a center-camera button and an expand toggle. Below it, a
 * collapsible table holds unit items taken from a pool. Load attaches the button, toggle and pool
 * handlers, and DoPostLoad subscribes to the scrollview's visibility and size events, which
 * PreUnload removes again. Bind sets up the tooltips and then calls Refresh. Refresh rebuilds a
 * filtered and sorted working list of unit infos, and the unit items reuse the existing UnitItem2
 * instances by unit GUID. The row's own height follows the bottom edge of the scrollview, so
 * expanding or collapsing the table resizes the whole row.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BattleAftermathScreen_Contender_ParticipantItem : UIComponent
    {
        /// <summary>
        /// Zero while unbound. Bind and Refresh set it and Unbind resets it, and the center-camera
        /// click handler ignores clicks while it is invalid.
        /// </summary>
        public SimulationEntityGUID ParticipantGUID { get; private set; } = SimulationEntityGUID.Zero;
        /// <summary>
        /// Reads the showable's Shown state rather than the toggle, so it stays correct even when
        /// visibility is changed through ExpandUnitsScrollview directly.
        /// </summary>
        public bool IsExpanded => this.unitsScrollviewShowable.Shown;

        // Header
        [Header("Header")]
        [SerializeField] private UITable1D headerLayout = null;
        [SerializeField] private UILabel participantTitleLabel = null;
        [SerializeField] private MilitarySingleStatItem combatStrengthSingleStatItem = null;
        [SerializeField] private MilitarySingleStatItem upkeepStatItem = null;
        [SerializeField] private UIAbstractImage numberOfUnitsIcon = null;
        [SerializeField] private UILabel numberOfUnitsLabel = null;
        [SerializeField] private UITooltip numberOfUnitsTooltip = null;
        [SerializeField] private UIButton centerCameraToButton = null;
        [SerializeField] private UITooltip centerCameraToButtonTooltip = null;
        [SerializeField] private UIToggle expandToggle = null;
        [SerializeField] private UITooltip expandToggleTooltip = null;
        /// <summary>
        /// These tooltip targets are reused across binds. Bind fills the unit-count target and the
        /// camera target's title and description, while only the camera target's Failures text
        /// changes on each Refresh.
        /// </summary>
        [NonSerialized] private TitleAndDescription numberOfUnitsTooltipTarget = new TitleAndDescription();
        [NonSerialized] private TitleAndDescription centerCameraToTooltipTarget = new TitleAndDescription();

        // UnitsScrollView
        [Header("UnitsScrollView")]
        [SerializeField] private UIShowable unitsScrollviewShowable = null;
        [SerializeField] private PrefabReference unitItemPrefab = null;
        [SerializeField] private UITable2D unitItemsTable = null;
        /// <summary>
        /// Created through Load with the table as container, the prefab and the two callbacks that
        /// set and clear each item's tooltip anchor.
        /// </summary>
        private Pool<UnitItem2> unitItemsPool;
        /// <summary>
        /// Holds only entries with a valid unit GUID, in sorted order. It is cleared and refilled
        /// on each Refresh instead of being reallocated.
        /// </summary>
        private ListOfStruct<BattleUnitAftermathInfo> workingBattleReportUnitInfos = new ListOfStruct<BattleUnitAftermathInfo>();
        /// <summary>
        /// After RefreshUnitItems this list matches the working list index for index. During
        /// reconciliation some slots are temporarily null.
        /// </summary>
        private List<UnitItem2> currentUnitItems = new List<UnitItem2>();
        private GameUtils.ComparersUtils.BattleUnitAftermathInfoComparer battleUnitAftermathInfoComparer = new GameUtils.ComparersUtils.BattleUnitAftermathInfoComparer();

        // Others
        [Header("Others")]
        [SerializeField] private StyleAdditionalTagListeners styleAdditionalTagListeners;

        /// <summary>
        /// Always syncs the toggle and its tooltip afterwards, so the toggle reflects visibility
        /// even when the change came from code rather than a click.
        /// </summary>
        public void ExpandUnitsScrollview(bool expand, bool instant = false)
        {
            this.unitsScrollviewShowable.UpdateVisibility(expand, instant);
            RefreshExpandToggle();
        }

        /// <summary>
        /// Reserves eight pooled unit items up front. The two handlers subscribed here are removed
        /// in PreUnload, so each call here needs a matching PreUnload.
        /// </summary>
        public IEnumerator DoPostLoad()
        {
            this.unitItemsPool.ReserveItems(8);
            this.unitsScrollviewShowable.VisibilityChange += UnitsScrollviewShowable_VisibilityChange;
            this.unitsScrollviewShowable.UITransform.PositionOrSizeChange += UnitsScrollviewShowable_PositionOrSizeChange;
            yield break;
        }

        /// <summary>
        /// Returns every unit item to the pool before detaching the scrollview handlers.
        /// </summary>
        public void PreUnload()
        {
            ReleaseUnitItems();
            this.unitsScrollviewShowable.VisibilityChange -= UnitsScrollviewShowable_VisibilityChange;
            this.unitsScrollviewShowable.UITransform.PositionOrSizeChange -= UnitsScrollviewShowable_PositionOrSizeChange;
        }

        /// <summary>
        /// The scrollview is shown instantly before Refresh, so IsExpanded is true while the unit
        /// items are reconciled. After Refresh has filled currentUnitItems, the animation height is
        /// computed from the new item count and the scrollview is expanded instantly. Only then is
        /// the row made visible.
        /// </summary>
        public void Bind(ref ParticipantAftermathInfo participantAftermathInfo)
        {
            this.ParticipantGUID = participantAftermathInfo.ParticipantGUID;

            this.combatStrengthSingleStatItem.Bind(UIMilitarySingleStats.CombatPowerAvg, UIArmySingleStats.CombatPowerAvg);
            this.upkeepStatItem.Bind(UIMilitarySingleStats.Upkeep, UIArmySingleStats.Upkeep);

            this.unitsScrollviewShowable.Show(instant: true);
            RefreshExpandToggle();

            // If no mapper exists for the unit-count stat, the icon gets UITexture.None and the
            // tooltip title and description fall back to error text.
            UIMapper unitCountMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIArmySingleStats.NumberOfMilitaryUnits);
            this.numberOfUnitsIcon.Texture = (unitCountMapper == null) ? UITexture.None : unitCountMapper.GetImage(DataUtils.ImageSize.Picto);
            this.numberOfUnitsTooltipTarget.Title = unitCountMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            this.numberOfUnitsTooltipTarget.Description = unitCountMapper?.Description ?? Utils.TextUtils.ErrorText($"Missing UIMapper relating to UIArmySingleStats Value: '{UIArmySingleStats.NumberOfMilitaryUnits}' of Type: 'SingleStatsArmy'");
            this.numberOfUnitsTooltipTarget.DebugInfo = $"Enum Value: '{UIArmySingleStats.NumberOfMilitaryUnits}' of Type: 'UIArmySingleStats'";
            this.numberOfUnitsTooltip.Bind(TooltipUtils.TitleAndDescription, this.numberOfUnitsTooltipTarget, this.numberOfUnitsTooltipTarget);

            this.centerCameraToTooltipTarget.Title = "%ParticipantItemCenterCameraToTitle";
            this.centerCameraToTooltipTarget.Description = "%ParticipantItemCenterCameraToDescription";
            this.centerCameraToButtonTooltip.Bind(TooltipUtils.TitleAndDescription, this.centerCameraToTooltipTarget, this.centerCameraToTooltipTarget);

            Refresh(ref participantAftermathInfo);
            // Must follow Refresh, because the preferred height is derived from the current number
            // of unit items.
            SetAnimationHeight(GetScrollviewPreferredHeight());
            ExpandUnitsScrollview(true, instant: true);
            this.UITransform.VisibleSelf = true;
        }

        /// <summary>
        /// Leaves the unit items in place; they are reused or released on the next Refresh, or
        /// released in PreUnload.
        /// </summary>
        public void Unbind()
        {
            this.UITransform.VisibleSelf = false;
            this.ParticipantGUID = SimulationEntityGUID.Zero;
            this.combatStrengthSingleStatItem.Unbind();
            this.upkeepStatItem.Unbind();
        }

        /// <summary>
        /// FillBattleReportUnitInfos must run first because RefreshUnitItems reads the working
        /// list. ArrangeChildren runs last, after label texts and the upkeep and camera button
        /// visibility may have changed the header's contents.
        /// </summary>
        public void Refresh(ref ParticipantAftermathInfo participantAftermathInfo)
        {
            this.ParticipantGUID = participantAftermathInfo.ParticipantGUID;

            FillBattleReportUnitInfos(ref participantAftermathInfo);

            RefreshHeader(ref participantAftermathInfo);
            RefreshCenterCameraToButton(ref participantAftermathInfo);
            RefreshUnitItems();
            RefreshAdditionalTags(ref participantAftermathInfo);

            this.headerLayout.ArrangeChildren();
        }

        /// <summary>
        /// Routes one anchor to every header tooltip. Unit item tooltips instead stay anchored to
        /// this row through LoadUnitItem.
        /// </summary>
        public void SetTooltipAnchor(UITransform anchor, UITooltipAnchorMode anchorMode)
        {
            this.combatStrengthSingleStatItem.SetTooltipAnchor(anchor, anchorMode);
            this.upkeepStatItem.SetTooltipAnchor(anchor, anchorMode);
            this.numberOfUnitsTooltip.Anchor = anchor;
            this.numberOfUnitsTooltip.AnchorMode = anchorMode;
            this.centerCameraToButtonTooltip.Anchor = anchor;
            this.centerCameraToButtonTooltip.AnchorMode = anchorMode;
            this.expandToggleTooltip.Anchor = anchor;
            this.expandToggleTooltip.AnchorMode = anchorMode;
        }

        protected override void Load()
        {
            // The button and toggle are loaded here, ahead of base.Load, and their handlers are
            // attached after it. Unload detaches them before calling base.Unload.
            this.centerCameraToButton.LoadIfNecessary();
            this.expandToggle.LoadIfNecessary();

            base.Load();

            this.centerCameraToButton.LeftClick += CenterCameraToButton_LeftClick;
            this.expandToggle.Switch += ExpandToggle_Switch;

            this.styleAdditionalTagListeners.Reload();

            this.unitItemsPool.Load(this.unitItemsTable, this.unitItemPrefab, LoadUnitItem, UnloadUnitItem);
        }

        protected override void Unload()
        {
            this.centerCameraToButton.LeftClick -= CenterCameraToButton_LeftClick;
            this.expandToggle.Switch -= ExpandToggle_Switch;

            this.styleAdditionalTagListeners.Unload();

            this.unitItemsPool.Unload();

            base.Unload();
        }

        /// <summary>
        /// A null array counts as empty. Entries whose UnitGUID is invalid are skipped, then the
        /// first Length elements of the backing array are sorted in place. For example, five
        /// entries with one invalid GUID leave four sorted entries.
        /// </summary>
        private void FillBattleReportUnitInfos(ref ParticipantAftermathInfo participantAftermathInfo)
        {
            this.workingBattleReportUnitInfos.Clear();
            int numberOfBattleUnitAftermathInfos = participantAftermathInfo.BattleUnitAftermathInfos?.Length ?? 0;
            for(int battleUnitAftermathInfoIndex = 0; battleUnitAftermathInfoIndex < numberOfBattleUnitAftermathInfos; battleUnitAftermathInfoIndex++)
            {
                ref BattleUnitAftermathInfo battleUnitAftermathInfo = ref participantAftermathInfo.BattleUnitAftermathInfos[battleUnitAftermathInfoIndex];
                if (battleUnitAftermathInfo.UnitGUID.IsValid)
                {
                    this.workingBattleReportUnitInfos.Add(ref battleUnitAftermathInfo);
                }
            }
            AllocFreeSorter.Sort(this.workingBattleReportUnitInfos.Data, this.workingBattleReportUnitInfos.Length, GameUtils.ComparersUtils.BattleUnitAftermathInfoFreeAllocComparer.CompareRefDelegate);
        }

        private void RefreshHeader(ref ParticipantAftermathInfo participantAftermathInfo)
        {
            this.participantTitleLabel.Text = participantAftermathInfo.EntityName.ToString();
            this.combatStrengthSingleStatItem.Refresh(participantAftermathInfo.ParticipantGUID, SimulationEntityGUID.Zero, participantAftermathInfo.CombatStrengthAfterBattle);
            // The denominator is the full array length, which includes any invalid-GUID entries
            // that the unit table does not show. The numerator comes from GetNumberOfAliveUnits.
            this.numberOfUnitsLabel.Text = Utils.FormatUtils.FormatRatio(participantAftermathInfo.GetNumberOfAliveUnits(), participantAftermathInfo.BattleUnitAftermathInfos?.Length ?? 0);
            // Upkeep is shown only for empires where ShouldShowMoneyUpkeep holds, and the stat
            // item is refreshed only when it is visible.
            this.upkeepStatItem.UITransform.VisibleSelf = Utils.GameUtils.MilitaryForce.ShouldShowMoneyUpkeep((int)participantAftermathInfo.EmpireIndex);
            if(this.upkeepStatItem.UITransform.VisibleSelf)
            {
                this.upkeepStatItem.Refresh(participantAftermathInfo.ParticipantGUID, SimulationEntityGUID.Zero, participantAftermathInfo.Upkeep);
            }
        }

        private void RefreshCenterCameraToButton(ref ParticipantAftermathInfo participantAftermathInfo)
        {
            // Dead participants get no camera button. The early return leaves the previous
            // Failures text untouched.
            bool enabled = !participantAftermathInfo.IsDead;
            this.centerCameraToButton.UITransform.VisibleSelf = enabled;
            if(!enabled)
            {
                return;
            }
            UIFailureFlags centerCameraFailureFlags = 0L;
            // EntityNotFound is flagged when the army is missing from the presentation data.
            // TileNotRevealed is flagged when the army belongs to another empire and its tile is
            // not visible; the local empire's armies skip the tile check.
            int armyIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForArmy(participantAftermathInfo.ParticipantGUID);
            if(armyIndex < 0)
            {
                centerCameraFailureFlags |= UIFailureFlags.EntityNotFound;
            }
            else
            {
                ref ArmyInfo sourceArmyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyIndex];
                if(sourceArmyInfo.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex &&
                    !Presentation.Presentation.PresentationVisibilityController.IsTileVisible(sourceArmyInfo.TileIndex))
                {
                    centerCameraFailureFlags |= UIFailureFlags.TileNotRevealed;
                }
            }
            string failures = FailureUtils.GenerateFailures(centerCameraFailureFlags).Translate();
            // The button is interactive only when no failure flag is set, and the translated
            // failure text goes to its tooltip.
            this.centerCameraToButton.UITransform.InteractiveSelf = centerCameraFailureFlags == 0L;
            this.centerCameraToTooltipTarget.Failures = failures;
        }

        private void RefreshAdditionalTags(ref ParticipantAftermathInfo participantAftermathInfo)
        {
            // Tags are cleared each time so that a Dead tag from a previously bound participant
            // does not remain.
            this.styleAdditionalTagListeners.ClearTags();
            if(participantAftermathInfo.IsDead)
            {
                this.styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Dead);
            }
            this.styleAdditionalTagListeners.ApplyTags();
        }

        private void RefreshExpandToggle()
        {
            bool shouldShow = this.unitsScrollviewShowable.Shown;
            // The tooltip message is swapped so it describes the action the next click will
            // perform.
            this.expandToggleTooltip.Message = shouldShow ? "%ParticipantItemReduceTitle" : "%ParticipantItemExpandTitle";
            this.expandToggle.State = shouldShow;
        }

        /// <summary>
        /// Reconciles unit items with the sorted working list. For each info, an existing item with
        /// the same GUID is searched only from unitItemsNewSize onward, so already placed items are
        /// skipped. A match is moved by nulling its old slot and inserting it at the next position;
        /// otherwise an item is taken from the pool and bound. For example, with items [A,B,C] and
        /// infos [C,A,D], the list goes [C,A,B,null], then [C,A,null,B,null], then
        /// [C,A,D,null,B,null]. Everything from index 3 onward is then released, leaving [C,A,D].
        /// </summary>
        private void RefreshUnitItems()
        {
            int origNumberOfUnits = this.currentUnitItems?.Count ?? 0;
            int numberOfUnits = this.workingBattleReportUnitInfos?.Length ?? 0;
            int unitItemsNewSize = 0;
            for(int battleUnitAftermathInfoIndex = 0; battleUnitAftermathInfoIndex < numberOfUnits; battleUnitAftermathInfoIndex++)
            {
                ref BattleUnitAftermathInfo battleUnitAftermathInfo = ref this.workingBattleReportUnitInfos.Data[battleUnitAftermathInfoIndex];
                if (!battleUnitAftermathInfo.UnitGUID.IsValid)
                {
                    continue;
                }
                UnitItem2 unitItem = null;
                int unitItemIndex = IndexOfUnitItem(battleUnitAftermathInfo.UnitGUID, unitItemsNewSize);
                if (unitItemIndex >= 0)
                {
                    unitItem = this.currentUnitItems[unitItemIndex];
                    this.currentUnitItems[unitItemIndex] = null;
                    RefreshUnitItem(unitItem, ref battleUnitAftermathInfo);
                }
                else
                {
                    unitItem = this.unitItemsPool.GetOrCreateItem(force: false);
                    unitItem.Bind(battleUnitAftermathInfo.EmpireIndex, battleUnitAftermathInfo.UnitGUID, battleUnitAftermathInfo.UnitDefinitionName);
                    RefreshUnitItem(unitItem, ref battleUnitAftermathInfo);
                }
                this.currentUnitItems.Insert(unitItemsNewSize++, unitItem);
            }

            ReleaseUnitItems(unitItemsNewSize);

            // Makes the transform order match the sorted order.
            for (int index = 0; index < numberOfUnits; index++)
            {
                this.currentUnitItems[index].transform.SetSiblingIndex(index);
            }

            // Only when the item count changed, the new height is pushed into the animations. If
            // the table is expanded, it is collapsed instantly and re-expanded with animation so
            // it animates to the new height.
            if (origNumberOfUnits != unitItemsNewSize)
            {
                SetAnimationHeight(GetScrollviewPreferredHeight());
                if(IsExpanded)
                {
                    this.ExpandUnitsScrollview(expand: false, instant: true);
                    this.ExpandUnitsScrollview(expand: true);
                }
            }
        }

        private void RefreshUnitItem(UnitItem2 sourceUnitItem, ref BattleUnitAftermathInfo battleUnitAftermathInfo)
        {
            // Styles are cleared first so tags such as Dead from an earlier refresh of this item
            // do not persist.
            sourceUnitItem.ClearAdditionalStyles(true);
            sourceUnitItem.Refresh(battleUnitAftermathInfo.EmpireIndex, battleUnitAftermathInfo.UnitGUID, battleUnitAftermathInfo.UnitDefinitionName, battleUnitAftermathInfo.VeterancyLevelAfter);

            // A unit counts as dead either by its flag or by a health ratio at or below zero. In
            // that case the gauge's before-battle value is passed as zero instead of
            // HealthRatioBefore.
            bool unitIsDead = battleUnitAftermathInfo.IsDead || battleUnitAftermathInfo.HealthRatioAfter <= FixedPoint.Zero;
            sourceUnitItem.Appendix<UnitItemAppendix_HealthGauge>()?.Refresh(battleUnitAftermathInfo.HealthRatioAfter, unitIsDead ? FixedPoint.Zero : battleUnitAftermathInfo.HealthRatioBefore);
            sourceUnitItem.Appendix<UnitItemAppendix_Dead>()?.Refresh(unitIsDead);
            if(unitIsDead)
            {
                sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Dead);
            }
            sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.Refresh(battleUnitAftermathInfo.UnitGUID, (int)battleUnitAftermathInfo.VeterancyLevelAfter);
            // Highlights only the levels gained in this battle. For example, going from level 1 to
            // level 3 highlights levels 2 through 3; otherwise all highlights are cleared.
            if((int)battleUnitAftermathInfo.VeterancyLevelAfter > (int)battleUnitAftermathInfo.VeterancyLevelBefore)
            {
                sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.HighlightVeterancyItems((int)battleUnitAftermathInfo.VeterancyLevelBefore + 1, (int)battleUnitAftermathInfo.VeterancyLevelAfter);
            }
            else
            {
                sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.UnhighlightVeterancyItems();
            }
            sourceUnitItem.UnitItemTooltipTarget.Refresh(ref battleUnitAftermathInfo);
        }

        /// <summary>
        /// Linear search from startIndex that skips null slots and returns -1 when no item is bound
        /// to the GUID.
        /// </summary>
        private int IndexOfUnitItem(SimulationEntityGUID entityGUID, int startIndex = 0)
        {
            int numberOfUnits = this.currentUnitItems.Count;
            for (int unitItemIndex = startIndex; unitItemIndex < numberOfUnits; unitItemIndex++)
            {
                UnitItem2 unitItem = this.currentUnitItems[unitItemIndex];
                if (unitItem != null && unitItem.IsBoundToUnitGUID(entityGUID))
                {
                    return unitItemIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unbinds each non-null item from startIndex onward and returns it to the pool, then
        /// removes all of those slots, including null ones. With the default of zero it empties the
        /// list.
        /// </summary>
        private void ReleaseUnitItems(int startIndex = 0)
        {
            int numberOfUnitItems = this.currentUnitItems.Count;
            for (int unitItemIndex = startIndex; unitItemIndex < numberOfUnitItems; unitItemIndex++)
            {
                this.currentUnitItems[unitItemIndex]?.Unbind();
                if (this.currentUnitItems[unitItemIndex] != null)
                {
                    this.unitItemsPool.ReleaseItem(this.currentUnitItems[unitItemIndex]);
                }
            }
            this.currentUnitItems.RemoveRange(startIndex, numberOfUnitItems - startIndex);
        }

        private void LoadUnitItem(UnitItem2 item)
        {
            item.SetTooltipAnchor(this.UITransform);
        }

        private void UnloadUnitItem(UnitItem2 item)
        {
            item.SetTooltipAnchor(null);
        }

        /// <summary>
        /// The line count is the ceiling of count divided by FixedLinesCount, and every line is
        /// assumed to be as tall as the first item. For example, 10 items with FixedLinesCount 4
        /// give 3 lines, so the height is 3 times the item height, plus 2 spacings, plus 2 margins.
        /// With no items the height is 0.
        /// </summary>
        private float GetScrollviewPreferredHeight()
        {
            int numberOfUnits = this.currentUnitItems.Count;
            if (numberOfUnits <= 0)
            {
                return 0;
            }
            int unitItemLineCount = numberOfUnits / this.unitItemsTable.FixedLinesCount;
            if (numberOfUnits % this.unitItemsTable.FixedLinesCount > 0)
            {
                unitItemLineCount++;
            }
            float preferredHeight = (float)unitItemLineCount * this.currentUnitItems[0].UITransform.Height + ((float)unitItemLineCount - 1) * this.unitItemsTable.VerticalSpacing + 2 * this.unitItemsTable.VerticalMargin;
            return preferredHeight;
        }

        /// <summary>
        /// Sets the show animation's height Max and the hide animation's height Min to the same
        /// value, so both animations use the current preferred height.
        /// </summary>
        private void SetAnimationHeight(float newHeight)
        {
            (this.unitsScrollviewShowable.ShowAnimator.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.unitsScrollviewShowable.UITransform) as UIAnimationItem<float>).Max = newHeight;
            (this.unitsScrollviewShowable.HideAnimator.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.unitsScrollviewShowable.UITransform) as UIAnimationItem<float>).Min = newHeight;
        }

        /// <summary>
        /// Keeps this row's height equal to the scrollview's bottom edge, so the row grows and
        /// shrinks with the scrollview while it animates.
        /// </summary>
        private void UnitsScrollviewShowable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            if(sizeChanged)
            {
                this.UITransform.Height = this.unitsScrollviewShowable.UITransform.Y + this.unitsScrollviewShowable.UITransform.Height;
            }
        }

        /// <summary>
        /// The table auto-resizes only once the scrollview is fully visible and idle. Auto-resize
        /// is off during show and hide transitions and while hidden.
        /// </summary>
        private void UnitsScrollviewShowable_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
        {
            if (newState == UIAbstractShowable.VisibilityState.VisibleIdle)
            {
                this.unitItemsTable.AutoResize = true;
            }
            else
            {
                this.unitItemsTable.AutoResize = false;
            }
        }

        /// <summary>
        /// Clicking the toggle goes through ExpandUnitsScrollview, which animates the change and
        /// resyncs the toggle state and tooltip.
        /// </summary>
        private void ExpandToggle_Switch(IUIToggle toggle, bool state)
        {
            ExpandUnitsScrollview(state);
        }

        /// <summary>
        /// Returns silently if the GUID is invalid, the army is not in the presentation data, or
        /// its tile gives no valid world position.
        /// </summary>
        private void CenterCameraToButton_LeftClick(IUIButton button)
        {
            if(!ParticipantGUID.IsValid)
            {
                return;
            }

            int armyIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForArmy(ParticipantGUID);
            if(armyIndex < 0)
            {
                return;
            }

            Vector2 screenPosition = new Vector2(0.5f, 0.5f);
            WorldPosition worldPosition = new WorldPosition(Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyIndex].TileIndex);
            if(!worldPosition.IsWorldPositionValid())
            {
                return;
            }

            // Passes (0.5, 0.5) as the screen position and keeps the camera's current zoom ratio.
            Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, screenPosition, Presentation.Presentation.PresentationCameraController.ZoomRatio, 1f);
        }
    }
}
