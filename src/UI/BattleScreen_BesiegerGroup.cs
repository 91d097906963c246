/*
 * Displays the besieger's side of a siege: the siege unit the besieging empire can build, how many
 * it has against the maximum, its siege work generation, and a row of unit slots. The slot gauges
 * spread the net siege work over the slots still being built. DoPostLoad pre-creates eight slots
 * and fills the siege work tooltip text. Load binds both tooltips to targets that Refresh then
 * updates in place, and Unload clears and unbinds them. When the besieger has no siege unit,
 * Refresh hides the weapon group and shows only a message label.
 */
using System;
using System.Collections;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Views;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_BesiegerGroup : UIComponent
    {
		[SerializeField]
		private UITransform siegeWeaponGroup;
		[SerializeField]
		private UILabel siegeUnitTitle;
		[SerializeField]
		private UILabel siegeUnitsCount;
		[SerializeField]
		private UILabel siegeWorkProgress;
		[SerializeField]
		private UITooltip siegeWorkTooltip;
		[SerializeField]
		private UITransform siegeUnitItemsGroup;
		[SerializeField]
		private BattleScreen_SiegeUnitItem siegeUnitItemSample;
		/// <summary>
		/// Slots found under this component. PreUnload nulls this so the next reservation
		/// re-creates the children and scans them again.
		/// </summary>
		[NonSerialized]
		private BattleScreen_SiegeUnitItem[] allSiegeUnitItems;
		[SerializeField]
		private UITooltip allSiegeUnitItemsTooltip;
		[SerializeField]
		private UILabel noSiegeUnitLabel;

		/// <summary>
		/// Tooltip data for the siege work label. Its title and description are localized once in
		/// DoPostLoad, and its siege GUID is updated by each Refresh that shows siege generation.
		/// </summary>
		private class SiegeWorkTooltipTarget : TitleAndDescription, ISiegeGUIDProvider
		{
			public SimulationEntityGUID SiegeGUID { get; set; }

			public readonly static StaticString SiegeWorkPoint = new StaticString("SiegeWorkPoint");

			public override void Clear()
			{
				this.SiegeGUID = SimulationEntityGUID.Zero;
				base.Clear();
			}
		}

		/// <summary>
		/// Tooltip data for the slot row. The interface reads the cost from the public field, which
		/// RefreshSiegeUnitItems sets to SiegeWorksMax.
		/// </summary>
		private class SiegeUnitsTooltipTarget : ConstructibleItemTooltipTarget, ISiegeWorkPointsCostProvider
		{
			public FixedPoint SiegeWorkPointsCost;
			FixedPoint ISiegeWorkPointsCostProvider.SiegeWorkPointsCost => SiegeWorkPointsCost;

			public override void Clear()
			{
				base.Clear();
				this.SiegeWorkPointsCost = 0;
			}
		}

		[NonSerialized]
		private SiegeWorkTooltipTarget siegeWorkTooltipTarget = new SiegeWorkTooltipTarget();
		private SiegeUnitsTooltipTarget allSiegeUnitItemsTooltipTarget = new SiegeUnitsTooltipTarget();

		/// <summary>
		/// Zero while the weapon group is hidden, so the panel height then comes from the defender
		/// group alone.
		/// </summary>
		public float MinimumHeight => this.siegeWeaponGroup.VisibleSelf ? this.siegeWeaponGroup.Height : 0;

		public IEnumerator DoPostLoad()
        {
			this.ReserveSiegeUnitItems(8);
			siegeWorkTooltipTarget.Title = Utils.DataUtils.GetLocalizedTitle(SiegeWorkTooltipTarget.SiegeWorkPoint);
			siegeWorkTooltipTarget.Description = Utils.DataUtils.GetLocalizedDescription(SiegeWorkTooltipTarget.SiegeWorkPoint);
			yield break;
        }

        public void PreUnload()
        {
			allSiegeUnitItems = null;
        }

        public void Refresh(PresentationBattle presentationBattle, ref SiegeInfo siegeInfo)
        {
			ref EmpireInfo besiegerEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[siegeInfo.BesiegerEmpireIndex];
			StaticString siegeUnitDefinitionName = besiegerEmpireInfo.AvailableSiegeUnit.UnitDefinitionName;
			bool canBeShown = StaticString.IsNullOrEmpty(siegeUnitDefinitionName) == false;

			this.siegeWeaponGroup.VisibleSelf = canBeShown;
			this.noSiegeUnitLabel.UITransform.VisibleSelf = !canBeShown;

			if (canBeShown == false)
			{
				// The message tells apart an empire with some siege engine unlocked from one with
				// none.
				noSiegeUnitLabel.Text = siegeInfo.AnySiegeEngineUnlocked ? "%BattleSiegePanelNoSiegeEngineAvailableTitle" : "%BattleSiegePanelNoSiegeEngineUnlockedTitle";
				return;
			}

			siegeUnitTitle.Text = Utils.DataUtils.GetTitle(siegeUnitDefinitionName);

			PresentationUtils.MilitaryForce.GetSiegeEnginesInfo(ref siegeInfo, ref besiegerEmpireInfo, presentationBattle, out int engineNumber, out int maxEngineNumber, out int siegePointsGeneration, out int siegePointsGenerationDuration);
			siegeUnitsCount.Text = Utils.FormatUtils.FormatRatio(engineNumber, maxEngineNumber);

			// A value of -1 in either output means there is no generation to show. The label is
			// then hidden and the tooltip keeps its previous siege GUID.
			bool displaySiegeGeneration = siegePointsGeneration != -1 && siegePointsGenerationDuration != -1;
			siegeWorkProgress.UITransform.VisibleSelf = displaySiegeGeneration;
			if (displaySiegeGeneration)
			{
				siegeWorkProgress.Text = Utils.TextUtils.Localize("%BattleSiegePanelSiegeWorkTitle", Utils.FormatUtils.FormatAmount(siegePointsGeneration, true), Utils.FormatUtils.FormatDuration(siegePointsGenerationDuration, true), false, false);
				siegeWorkTooltipTarget.SiegeGUID = siegeInfo.SiegeGuid;
			}

			this.RefreshSiegeUnitItems(ref siegeInfo, siegeUnitDefinitionName, engineNumber, maxEngineNumber);
			
		}

		protected override void Load()
		{
			base.Load();
			this.allSiegeUnitItemsTooltip.Bind(allSiegeUnitItemsTooltipTarget);
			this.siegeWorkTooltip.Bind(siegeWorkTooltipTarget, "SiegeWorksNet");
		}

		protected override void Unload()
		{
			siegeWorkTooltipTarget.Clear();
			siegeWorkTooltip.Unbind(conditionally: true);
			allSiegeUnitItemsTooltipTarget.Clear();
			allSiegeUnitItemsTooltip.Unbind(conditionally: true);
			base.Unload();
		}

		private void ReserveSiegeUnitItems(int count)
        {
			// Grows the children only when fewer slots exist than requested, then shows the first
			// count slots and hides the rest. With eight slots and a count of 3, slots 0 to 2 are
			// shown and 3 to 7 hidden. Slots are never removed.
			int existingItemCount = allSiegeUnitItems?.Length ?? 0;
			if (existingItemCount < count)
			{
				this.siegeUnitItemsGroup.ReserveChildren(count, this.siegeUnitItemSample.transform, "Item");
				this.allSiegeUnitItems = GetComponentsInChildren<BattleScreen_SiegeUnitItem>();
				existingItemCount = this.allSiegeUnitItems.Length;
			}
			int index = 0;
			for (; index < count; index++)
			{
				this.allSiegeUnitItems[index].UITransform.VisibleSelf = true;
			}
			for (; index < existingItemCount; index++)
			{
				this.allSiegeUnitItems[index].UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Fills the row in order: built units as completed slots, then slots in progress, then
		/// empty slots. For example, take 2 of 5 units, SiegeWorksMax 10, stock 4 and net 15. Slots
		/// 0 and 1 are complete. Slot 2 takes 10 - 4 = 6 and shows 0.4 rising to 1.0. Slot 3 takes
		/// the remaining 9 and shows 0 rising to 0.9. Slot 4 stays empty.
		/// </summary>
		private void RefreshSiegeUnitItems(ref SiegeInfo siegeInfo, StaticString unitDefinitionName, int numberOfUnits, int maxNumberOfUnits)
		{
			// Adjust the number of active items
			this.ReserveSiegeUnitItems(maxNumberOfUnits);

			// Refresh the item list from first to last
			int index = 0;

			// Active items with some stock (or any stock at all)
			for (; index < numberOfUnits; index++)
			{
				this.allSiegeUnitItems[index].Refresh(unitDefinitionName);
			}

			// Next unit creation progress
			if (maxNumberOfUnits > numberOfUnits)
			{
				// We start on the next item with the current stock progress
				FixedPoint netSiegeWorks = siegeInfo.SiegeWorksNet;
				FixedPoint currentNextUnitValue;
				
				// The first slot in progress only needs what is left to fill it, SiegeWorksMax
				// minus stock, and never more than the net works available.
				currentNextUnitValue = FixedPoint.Clamp(siegeInfo.SiegeWorksMax - siegeInfo.SiegeWorksStock, FixedPoint.Zero, netSiegeWorks);
				this.allSiegeUnitItems[index++].Refresh(unitDefinitionName, currentNextUnitValue, siegeInfo.SiegeWorksStock, siegeInfo.SiegeWorksMax);
				netSiegeWorks -= currentNextUnitValue;

				// From this unit to the last, we can only have progress
				while (netSiegeWorks > FixedPoint.Zero && index < maxNumberOfUnits)
				{
					// Later slots start from zero stock, and each takes at most one full unit of
					// works.
					FixedPoint nextUnitValue = FixedPoint.Clamp(siegeInfo.SiegeWorksMax, FixedPoint.Zero, netSiegeWorks);
					this.allSiegeUnitItems[index].Refresh(unitDefinitionName, nextUnitValue, FixedPoint.Zero, siegeInfo.SiegeWorksMax);
					netSiegeWorks -= nextUnitValue;
					index++;
				}

				// The rest, we leave empty
				while (index < maxNumberOfUnits)
				{
					this.allSiegeUnitItems[index].Refresh();
					index++;
				}
			}

			// The row tooltip is updated even when every unit is already built. The tutorial
			// controller is forced to update because the slots have just rewritten their tutorial
			// tags.
			allSiegeUnitItemsTooltipTarget.Refresh(unitDefinitionName);
			allSiegeUnitItemsTooltipTarget.SettlementGUID = siegeInfo.SettlementGuid;
			allSiegeUnitItemsTooltipTarget.SiegeWorkPointsCost = siegeInfo.SiegeWorksMax;
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceUpdate();
		}
	}
}
