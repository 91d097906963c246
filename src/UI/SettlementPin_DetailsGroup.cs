/*
 * Title and detail block of a settlement pin. Refresh takes a settlement's data and the pin's flag
 * state, sets the name, population and fortification values, and shows or hides each detail item
 * by its flag. The flag state is stored for two uses: SpecificUpdate sizes the block from it, and
 * the visibility callback reapplies item visibility from it when the detail container finishes
 * showing. A god-mode debug button posts an order that changes the settlement's population.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SettlementPin_DetailsGroup : UIComponent
    {
        #region Fields
        [HeaderAttribute("Title")]
        [SerializeField]
        private UILabel settlementNameLabel = null;

        [HeaderAttribute("Details")]
        [SerializeField]
        private UIShowable detailItemsShowable = null;

        [SerializeField]
        private UITable1D detailItemsTable = null;

        [SerializeField]
        private SettlementPin_DetailsItem populationItem = null;

        [SerializeField]
        private UIButton populationDebugButton = null;

        [SerializeField]
        private SettlementPin_DetailsItem fortificationItem = null;

        /// <summary>
        /// Filled in Load with both detail items.
        /// </summary>
        private SettlementPin_DetailsItem[] detailItemsCache;

        /// <summary>
        /// Mask of both detail flags. ContainsFlags uses it to decide whether the details container
        /// shows and whether SpecificUpdate sizes the block for the details.
        /// </summary>
        private static readonly SettlementPinsConfig.Flags AllDetailsFlags = 0
            | SettlementPinsConfig.Flags.ShowDetailsPopulation
            | SettlementPinsConfig.Flags.ShowDetailsFortification;

        private SettlementPinsConfig.Flags lastPinState;

        /// <summary>
        /// Copy of the data last passed to Refresh; the debug click reads its tile index.
        /// </summary>
        private SettlementInfo settlementInfo;
        #endregion

        #region Methods
        /// <summary>
        /// Width is the larger of the name width and the details width. The details width adds both
        /// item widths, the spacing between children and a margin on each side. For example, items
        /// of 40 and 30 with two children, spacing 4 and margin 6 give 40 + 30 + 4 + 12 = 86, so a
        /// 70-wide name leaves the width at 86. Without details, the width is the name width alone.
        /// </summary>
        public void SpecificUpdate()
        {
            if (SettlementPinsConfig.ContainsFlags(this.lastPinState, AllDetailsFlags))
            {
                // Display all details
                float detailsWidth = this.populationItem.UITransform.Width +
                               this.fortificationItem.UITransform.Width +
                               (this.detailItemsTable.UITransform.Children.Count - 1) * this.detailItemsTable.Spacing +
                               2f * this.detailItemsTable.Margin;
                float nameWidth = this.settlementNameLabel.TextWidthWithMargins;
                this.UITransform.Width = nameWidth >= detailsWidth ? nameWidth : detailsWidth;
            }
            else
            {
                this.UITransform.Width = this.settlementNameLabel.TextWidthWithMargins;
            }
        }

        /// <summary>
        /// Items are hidden and shown against the new state.
        /// </summary>
        public void Refresh(SettlementInfo settlementInfo, SettlementPinsConfig.Flags pinState)
        {
            this.RefreshData(settlementInfo);

            // Container visibility is set from the combined mask before the single items are
            // updated.
            this.detailItemsShowable.UpdateVisibility(SettlementPinsConfig.ContainsFlags(pinState, AllDetailsFlags));

            // Hide details

            HideIfNecessary(this.populationItem, pinState, SettlementPinsConfig.Flags.ShowDetailsPopulation);
            HideIfNecessary(this.fortificationItem, pinState, SettlementPinsConfig.Flags.ShowDetailsFortification);

            // Show details

            ShowIfNecessary(this.populationItem, pinState, SettlementPinsConfig.Flags.ShowDetailsPopulation);
            ShowIfNecessary(this.fortificationItem, pinState, SettlementPinsConfig.Flags.ShowDetailsFortification);

            // Saved for the width rule and the visibility callback.
            this.lastPinState = pinState;
        }

        protected override void Load()
        {
            this.populationItem.LoadIfNecessary();
            this.fortificationItem.LoadIfNecessary();
            this.detailItemsShowable.LoadIfNecessary();
            this.populationDebugButton.LoadIfNecessary();

            base.Load();

            this.detailItemsCache = new SettlementPin_DetailsItem[] 
            { 
                this.populationItem, 
                this.fortificationItem
            };

            this.detailItemsShowable.VisibilityChange += this.DetailItemsTable_VisibilityChange;

            this.populationDebugButton.LeftClick += this.PopulationDebugButton_LeftClick;
        }

        protected override void Unload()
        {
            this.detailItemsShowable.VisibilityChange -= this.DetailItemsTable_VisibilityChange;

            this.populationDebugButton.LeftClick -= this.PopulationDebugButton_LeftClick;

            base.Unload();
        }

        private static bool ShowIfNecessary(SettlementPin_DetailsItem detailsItem,
                                            SettlementPinsConfig.Flags pinState,
                                            SettlementPinsConfig.Flags flags)
        {
            if (SettlementPinsConfig.ContainsFlags(pinState, flags))
            {
                detailsItem.Show();
                return true;
            }

            return false;
        }

        private static bool HideIfNecessary(SettlementPin_DetailsItem detailsItem,
                                            SettlementPinsConfig.Flags pinState,
                                            SettlementPinsConfig.Flags flags)
        {
            if (!SettlementPinsConfig.ContainsFlags(pinState, flags))
            {
                detailsItem.Hide();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by the visibility callback; Refresh splits the same rule into separate hide and
        /// show passes.
        /// </summary>
        private static void UpdateVisibility(SettlementPin_DetailsItem detailsItem,
                                             SettlementPinsConfig.Flags pinState,
                                             SettlementPinsConfig.Flags flags)
        {
            if (SettlementPinsConfig.ContainsFlags(pinState, flags))
            {
                detailsItem.Show();
            }
            else
            {
                detailsItem.Hide();
            }
        }

        private void RefreshData(SettlementInfo settlementInfo)
        {
            this.settlementInfo = settlementInfo;

            // Barbarian camps show their entity name; all other settlements show the faction title
            // from the faction UI mapper.
            if (this.settlementInfo.SettlementStatus == SettlementStatuses.BarbarianCamp)
            {
                this.settlementNameLabel.Text = this.settlementInfo.EntityName.ToString();
            }
            else
            {
                FactionUIMapper uiMapper = Utils.DataUtils.GetUIMapper<FactionUIMapper>(this.settlementInfo.FactionDefinitionName);
                this.settlementNameLabel.Text = uiMapper.Title;
            }

            this.populationItem.Refresh(this.settlementInfo.Population.ToString());
            // Values at or below zero get the inactive style tag.
            this.populationItem.SetInactiveTag(this.settlementInfo.Population <= FixedPoint.Zero);
            this.fortificationItem.Refresh(this.settlementInfo.Fortification.ToString());
            this.fortificationItem.SetInactiveTag(this.settlementInfo.Fortification <= FixedPoint.Zero);

            // The button component is enabled only in god mode, and the click handler checks god
            // mode again.
            this.populationDebugButton.enabled = GodMode.Enabled;
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Once the container reaches Shown, item visibility is reapplied from the stored flags, so
        /// the items match the state last passed to Refresh.
        /// </summary>
        private void DetailItemsTable_VisibilityChange(Cyrotor.UI.UIAbstractShowable detailItem, Cyrotor.UI.UIAbstractShowable.VisibilityState oldValue, Cyrotor.UI.UIAbstractShowable.VisibilityState newValue)
        {
            if (newValue == Cyrotor.UI.UIAbstractShowable.VisibilityState.Shown)
            {
                UpdateVisibility(this.populationItem, this.lastPinState, SettlementPinsConfig.Flags.ShowDetailsPopulation);
                UpdateVisibility(this.fortificationItem, this.lastPinState, SettlementPinsConfig.Flags.ShowDetailsFortification);
            }
        }

        private void PopulationDebugButton_LeftClick(IUIButton button)
        {
            if (!GodMode.Enabled)
                return;

            // Posts an editor order for the stored settlement's tile, with a population difference
            // from CheatUtils.GetCheatAmount.
            SandboxManager.PostOrder(new EditorOrderAddOrRemovePopulation
            {
                SettlementTileIndex = this.settlementInfo.TileIndex,
                PopulationDiff = CheatUtils.GetCheatAmount(1, 10, false),
            });
        }
        #endregion
    }
}
