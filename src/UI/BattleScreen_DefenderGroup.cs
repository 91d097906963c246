/*
 * Displays the defender's side of a siege: the settlement's fortification and the settlement's
 * militia. The fortification shows its name, image, value and a property breakdown tooltip; the
 * militia shows its count, fatigue and a row of unit slots. Refresh updates the fortification
 * first, then the militia. It hides the militia group in favor of a message label when there is no
 * militia to show. Militia slots are filled from last to first, so fatigue eats into the end of
 * the row. DoPostLoad reserves eight slots and fills the breakdown tooltip text; Load binds the
 * four tooltips, and Unload unbinds them and clears their targets.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_DefenderGroup : UIComponent
	{
		[Header("Militia")]
		[SerializeField]
		private UITransform militiaGroup;
		[SerializeField]
		private UILabel militiaTitle;
		[SerializeField]
		private UILabel militiaCount;
		[SerializeField]
		private UILabel militiaFatigue;
		[SerializeField]
		private UITooltip militiaFatigueTooltip;
		[SerializeField]
		private UILabel noMilitiaLabel;
		[SerializeField]
		private UITransform militiaItemsGroup;
		[SerializeField]
		private BattleScreen_SiegeUnitItem militiaItemSample;
		[NonSerialized]
		private BattleScreen_SiegeUnitItem[] allMilitiaItems;
		[SerializeField]
		private UITooltip allMilitiaItemsTooltip;

		[Header("Fortification")]
		[SerializeField]
		private UILabel fortificationTile;
		[SerializeField]
		private UISquircleImage fortificationImage;
		[SerializeField]
		private UITooltip fortificationTooltip;
		[SerializeField]
		private UILabel fortificationValue;
		[SerializeField]
		private UITooltip fortificationValueTooltip;

		/// <summary>
		/// Tooltip data for the property breakdown. DoPostLoad sets the property name to
		/// Fortification, each Refresh sets the settlement GUID, and Clear empties both.
		/// </summary>
		private class FortificationBreakdownTooltipTarget : TitleAndDescription, ISettlementGUIDProvider, IPropertyNameProvider
		{
			public SimulationEntityGUID SettlementGUID { get; set; }

			public string PropertyName { get; set; }

			public override void Clear()
			{
				base.Clear();
				this.SettlementGUID = SimulationEntityGUID.Zero;
				this.PropertyName = string.Empty;
			}
		}

		/// <summary>
		/// Fixed title and description keys, set at construction and not cleared in Unload.
		/// </summary>
		private TitleAndDescription militiaFatigueTooltipTarget = new TitleAndDescription("%MilitiaDecayTitle", "%MilitiaDecayDescription", null);
		private ConstructibleItemTooltipTarget allMilitiaItemsTooltipTarget = new ConstructibleItemTooltipTarget();
		private ConstructibleItemTooltipTarget fortificationTooltipTarget = new ConstructibleItemTooltipTarget();
		private FortificationBreakdownTooltipTarget fortificationBreakdownTooltipTarget = new FortificationBreakdownTooltipTarget();

		/// <summary>
		/// Unlike the besieger group, this always reports the current height, even when the militia
		/// is hidden.
		/// </summary>
		public float MinimumHeight => this.UITransform.Height;

		public IEnumerator DoPostLoad()
		{
			ReserveMilitiaItems(8);
			UIMapper fortificationUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(SettlementDetailItemType.Fortification);
			// A missing UI mapper yields error text for the title and description rather than
			// null.
			fortificationBreakdownTooltipTarget.Title = fortificationUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			fortificationBreakdownTooltipTarget.Description = fortificationUIMapper?.Description ?? Utils.TextUtils.ErrorText(string.Format("Missing UIMapper for enum SettlementDetailItemType value: '{0}'.", SettlementDetailItemType.Fortification));
			fortificationBreakdownTooltipTarget.PropertyName = "Fortification";

			yield break;
		}

		public void PreUnload()
		{
			allMilitiaItems = null;
		}

		public void Refresh(PresentationBattle presentationBattle, ref SiegeInfo siegeInfo)
		{
			RefreshFortifications(ref siegeInfo);
			fortificationBreakdownTooltipTarget.SettlementGUID = siegeInfo.SettlementGuid;
			StaticString militiaDefinitionName = siegeInfo.MilitiaDefinitionName;
			PresentationUtils.MilitaryForce.GetMilitiaFatigueInfo(ref siegeInfo, presentationBattle, out int militiaNumber, out int maxMilitiaNumber, out int militiaFatigueStock, out int militiaFatigueStockMax);

			// All three conditions must hold, so a defined militia with zero units still shows the
			// message label.
			bool canBeShown = militiaNumber > 0 && maxMilitiaNumber > 0 && StaticString.IsNullOrEmpty(militiaDefinitionName) == false;
			this.militiaGroup.UITransform.VisibleSelf = canBeShown;
			this.noMilitiaLabel.UITransform.VisibleSelf = !canBeShown;

			if (canBeShown == false)
				return;
			militiaTitle.Text = Utils.DataUtils.GetTitle(militiaDefinitionName);
			militiaCount.Text = Utils.FormatUtils.FormatRatio(militiaNumber, maxMilitiaNumber);

			// Here int.MinValue in either output marks missing fatigue data, whereas the besieger
			// side uses -1.
			bool canBeShowFatigueGauge = militiaFatigueStock != int.MinValue && militiaFatigueStockMax != int.MinValue;
			this.militiaFatigue.UITransform.VisibleSelf = canBeShowFatigueGauge;

			if (canBeShowFatigueGauge)
			{
				militiaFatigue.Text = Utils.TextUtils.Localize("%BattleSiegePanelMilitiaFatigueTitle", Utils.FormatUtils.FormatAmount(militiaFatigueStock, true), Utils.FormatUtils.FormatDuration(militiaFatigueStockMax, true), false, false);
			}
			RefreshMilitiaItems(ref siegeInfo, militiaDefinitionName, militiaNumber, maxMilitiaNumber);
		}

		protected override void Load()
		{
			base.Load();
			allMilitiaItemsTooltip.Bind(allMilitiaItemsTooltipTarget, null);
			fortificationTooltip.Bind(fortificationTooltipTarget, null);
			fortificationValueTooltip.Bind(TooltipUtils.PropertyBreakdown, fortificationBreakdownTooltipTarget, fortificationBreakdownTooltipTarget);
			militiaFatigueTooltip.Bind(TooltipUtils.TitleAndDescription, militiaFatigueTooltipTarget, null);
		}

		protected override void Unload()
		{
			allMilitiaItemsTooltipTarget.Clear();
			allMilitiaItemsTooltip.Unbind(conditionally: true);
			fortificationTooltip.Unbind(conditionally: true);
			fortificationTooltipTarget.Clear();
			fortificationValueTooltip.Unbind(conditionally: true);
			fortificationBreakdownTooltipTarget.Clear();
			militiaFatigueTooltip.Unbind(conditionally: true);
			base.Unload();
		}

		/// <summary>
		/// Same rule as the besieger row: grows only when too few slots exist, shows the first
		/// count slots and hides the rest.
		/// </summary>
		private void ReserveMilitiaItems(int count)
		{
			int existingItemCount = allMilitiaItems?.Length ?? 0;
			if (existingItemCount < count)
			{
				militiaItemsGroup.ReserveChildren(count, militiaItemSample.transform, "Item");
				allMilitiaItems = GetComponentsInChildren<BattleScreen_SiegeUnitItem>();
				existingItemCount = allMilitiaItems.Length;
			}
			int index = 0;
			for (; index < count; index++)
			{
				allMilitiaItems[index].UITransform.VisibleSelf = true;
			}
			for (; index < existingItemCount; index++)
			{
				allMilitiaItems[index].UITransform.VisibleSelf = false;
			}
		}

		/// <summary>
		/// Works from the end of the row. Slots at or past numberOfUnits are empty, the last living
		/// unit loses fatigue first, and earlier units absorb what remains one full bar at a time.
		/// For example, take 3 of 5 militia, stock 4, max 10 and net 15: slots 4 and 3 are empty,
		/// slot 2 takes 4, slot 1 takes 10, and slot 0 takes the last 1.
		/// </summary>
		private void RefreshMilitiaItems(ref SiegeInfo siegeInfo, StaticString unitDefinitionName, int numberOfUnits, int maxNumberOfUnits)
		{
			// Adjust the number of active items
			ReserveMilitiaItems(maxNumberOfUnits);

			// Refresh the item list from last to first
			int index = maxNumberOfUnits - 1;

			// Empty Items
			for (; index >= numberOfUnits; index--)
			{
				allMilitiaItems[index].Refresh();
			}

			// Active items
			if (index >= 0 && numberOfUnits > 0)
			{
				// We start on the last item with the current fatigue progress
				FixedPoint netFatigue = siegeInfo.MilitiaFatigueNet;
				// The last living unit can lose at most its current fatigue stock.
				FixedPoint currentLastMilitiaFatigueValue = FixedPoint.Clamp(siegeInfo.MilitiaFatigueStock, FixedPoint.Zero, netFatigue);
				// The amount is negated so the gauge's next value sits below its stock. A stock of
				// 4 of 10 losing 4 shows 0.4 falling to 0.
				allMilitiaItems[index--].Refresh(unitDefinitionName, -currentLastMilitiaFatigueValue, siegeInfo.MilitiaFatigueStock, SiegeInfo.MilitiaFatigueMax);
				netFatigue -= currentLastMilitiaFatigueValue;

				while (netFatigue > FixedPoint.Zero && index >= 0)
				{
					// Each earlier unit starts from a full bar and loses at most one bar's worth.
					FixedPoint netFatigueValue = FixedPoint.Clamp(SiegeInfo.MilitiaFatigueMax, FixedPoint.Zero, netFatigue);

					allMilitiaItems[index].Refresh(unitDefinitionName, -netFatigueValue, SiegeInfo.MilitiaFatigueMax, SiegeInfo.MilitiaFatigueMax);
					netFatigue -= netFatigueValue;
					index--;
				}

				// Units the net fatigue does not reach are shown as complete, without a gauge.
				for (;index >= 0; index--)
				{
					allMilitiaItems[index].Refresh(unitDefinitionName);
				}
			}

			allMilitiaItemsTooltipTarget.Refresh(unitDefinitionName);
			allMilitiaItemsTooltipTarget.SettlementGUID = siegeInfo.SettlementGuid;
		}

		/// <summary>
		/// An empty improvement name is replaced by the no-fortification name, so the title, image
		/// and tooltip still resolve. A missing UI mapper gives error text naming the definition
		/// and no image.
		/// </summary>
		private void RefreshFortifications(ref SiegeInfo siegeInfo)
		{
			StaticString fortificationImprovementDefinitionName = siegeInfo.FortificationImprovementDefinitionName;
			if (StaticString.IsNullOrEmpty(fortificationImprovementDefinitionName))
			{
				fortificationImprovementDefinitionName = SiegeInfo.NoFortificationImprovementDefinitionName;
			}
			UIMapper uiMapper = Utils.DataUtils.GetUIMapper(fortificationImprovementDefinitionName);
			fortificationTile.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText(fortificationImprovementDefinitionName.ToString());
			fortificationImage.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.None;
			fortificationValue.Text = siegeInfo.SettlementFortification.Format();
			fortificationTooltipTarget.Refresh(fortificationImprovementDefinitionName);
			fortificationTooltipTarget.SettlementGUID = siegeInfo.SettlementGuid;
		}
	}
}
