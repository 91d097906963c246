/*
 * Drives the settlement-screen panel that offers turning an outpost into a city. Whether the panel
 * appears depends on a fixed mask of failure flags on the snapshot's evolve-to-city action info,
 * and the same mask is handed to the action button in PostLoad. Each time the panel refreshes,
 * Refresh reads that action info from the cursor snapshot and fills the money, influence and
 * population cost labels. It also pushes failures and costs into the button's tooltip and builds
 * the tooltip description. A click posts an evolve order for the settlement under the cursor.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class SettlementScreen_EvolveToCityPanel : UIPanel, ISettlementScreenPanel
	{
		[SerializeField]
		private SettlementActionButton evolveToCityButton;

		[SerializeField]
		private UITransform costsGroup;

		[SerializeField]
		private UILabel moneyCostLabel;

		[SerializeField]
		private UILabel influenceCostLabel;

		[SerializeField]
		private UILabel populationCostLabel;

		/// <summary>
		/// Failures that hide the panel rather than showing a disabled button: flags InWar plus
		/// NotEnoughMoney hide it, while NotEnoughMoney alone keeps it visible with the money cost
		/// marked unaffordable.
		/// </summary>
		private static readonly FailureFlags EvolveToCityHidingFailureFlags = FailureFlags.City | FailureFlags.InWar | FailureFlags.HasBewildered;

		bool ISettlementScreenPanel.Shown => base.Shown;

		void ISettlementScreenPanel.PostLoad(ISettlementScreen settlementScreen)
		{
			evolveToCityButton.LeftClick += EvolveToCityButton_LeftClick;
			// The handler attachment and button binding done here are both undone in PreUnload.
			evolveToCityButton.Bind(SettlementActionType.SettlementActionTypeEvolveOutpostToCity, TooltipUtils.ActionControlsWithCosts, EvolveToCityHidingFailureFlags, ActionItemTooltipAutoFill.Title);
		}

		void ISettlementScreenPanel.PreUnload()
		{
			evolveToCityButton.LeftClick -= EvolveToCityButton_LeftClick;
			evolveToCityButton.Unbind();
		}

		void ISettlementScreenPanel.OnPresentationStarted()
		{
		}

		void ISettlementScreenPanel.OnPresentationShuttingDown()
		{
		}

		bool ISettlementScreenPanel.ShouldBeShown(SettlementCursorSnapshot.Data settlementData)
		{
			// Action infos are indexed by action type, so the evolve entry is found by casting the
			// enum value to an index.
			ref SettlementActionInfo actionInfo = ref settlementData.SettlementActionInfos[(int)SettlementActionType.SettlementActionTypeEvolveOutpostToCity];
			return (EvolveToCityHidingFailureFlags & actionInfo.FailureFlags) == FailureFlags.None;
		}

		void ISettlementScreenPanel.Bind(SettlementCursorSnapshot.Data settlementData)
		{
		}

		void ISettlementScreenPanel.Unbind()
		{
		}

		void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			base.UpdateVisibility(visibility, instant);
		}

		void ISettlementScreenPanel.Dirtyfy()
		{
			base.Dirtyfy();
		}

		protected override void Refresh()
		{
			base.Refresh();
			ref SettlementActionInfo actionInfo = ref Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementActionInfos[(int)SettlementActionType.SettlementActionTypeEvolveOutpostToCity];
			// When the button reports itself hidden for these flags, the rest of the refresh is
			// skipped and the labels keep their previous text.
			if (!evolveToCityButton.UpdateVisibility(actionInfo.FailureFlags))
			{
				return;
			}
			bool canAffordMoney = (actionInfo.FailureFlags & FailureFlags.NotEnoughMoney) == 0;
			bool canAffordCulture = (actionInfo.FailureFlags & FailureFlags.NotEnoughCultureStock) == 0;
			bool canAffordPopulation = (actionInfo.FailureFlags & FailureFlags.NotEnoughPopulation) == 0;
			// Each cost label is shown only for a strictly positive cost; a zero cost hides the
			// label and leaves its old text in place.
			bool hasMoneyCost = actionInfo.MoneyCost > FixedPoint.Zero;
			moneyCostLabel.UITransform.VisibleSelf = hasMoneyCost;
			if (hasMoneyCost)
			{
				string moneyCostText = FormatUtils.FormatMoneyCost(actionInfo.MoneyCost, true);
				if (!canAffordMoney)
				{
					moneyCostText = FormatUtils.FormatAsUnaffordable(moneyCostText);
				}
				moneyCostLabel.Text = moneyCostText;
			}
			bool hasInfluenceCost = actionInfo.InfluenceCost > FixedPoint.Zero;
			influenceCostLabel.UITransform.VisibleSelf = hasInfluenceCost;
			if (hasInfluenceCost)
			{
				string influenceCostText = FormatUtils.FormatCultureCost(actionInfo.InfluenceCost, true);
				if (!canAffordCulture)
				{
					influenceCostText = FormatUtils.FormatAsUnaffordable(influenceCostText);
				}
				influenceCostLabel.Text = influenceCostText;
			}
			bool hasPopulationCost = actionInfo.PopulationCost > FixedPoint.Zero;
			populationCostLabel.UITransform.VisibleSelf = hasPopulationCost;
			if (hasPopulationCost)
			{
				// The population cost is passed negated, so a cost of 2 reaches the formatter as
				// -2.
				string populationCostText = FormatUtils.FormatPopulationCost(-actionInfo.PopulationCost, true);
				if (!canAffordPopulation)
				{
					populationCostText = FormatUtils.FormatAsUnaffordable(populationCostText);
				}
				populationCostLabel.Text = populationCostText;
			}
			// The whole cost row is hidden only when all three costs are zero.
			costsGroup.VisibleSelf = (hasMoneyCost || hasInfluenceCost || hasPopulationCost);
			// Blinking is requested while the local empire has at most one settlement and the
			// action is valid; if the button has no blink appendix, nothing happens.
			bool shouldBlink = Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDsLength <= 1 && actionInfo.IsValid;
			evolveToCityButton.Appendix<ActionItem_Blink>()?.Refresh(shouldBlink);
			// Each insufficient-resource failure gets its matching cost attached as a parameter
			// for the failure text.
			IFailureWorker<FailureFlags> failureWorker = FailureUtils.GenerateFailures(actionInfo.FailureFlags).AppendParam(FailureFlags.NotEnoughMoney, FormatUtils.FormatCost(actionInfo.MoneyCost)).AppendParam(FailureFlags.NotEnoughCultureStock, FormatUtils.FormatCost(actionInfo.InfluenceCost)).AppendParam(FailureFlags.NotEnoughPopulation, FormatUtils.FormatCost(actionInfo.PopulationCost));
			evolveToCityButton.SetFailures(failureWorker);
			evolveToCityButton.UITransform.InteractiveSelf = actionInfo.IsValid;
			evolveToCityButton.TooltipTarget.MoneyInstantCost = actionInfo.MoneyCost;
			evolveToCityButton.TooltipTarget.CultureInstantCost = actionInfo.InfluenceCost;
			evolveToCityButton.TooltipTarget.CanAffordCultureCost = canAffordCulture;
			evolveToCityButton.TooltipTarget.PopulationInstantCost = actionInfo.PopulationCost;
			evolveToCityButton.TooltipTarget.CanAffordPopulationCost = canAffordPopulation;
			evolveToCityButton.TooltipTarget.SettlementStartingPackageDefinition = Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.BestStartingPackage;
			// The shared builder is cleared first so that text left by other users does not end up
			// in this description.
			GameUtils.StringBuilder.Clear();
			UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(SettlementActionType.SettlementActionTypeEvolveOutpostToCity);
			// A missing UI mapper produces visible error text instead of throwing.
			GameUtils.StringBuilder.Append((enumUIMapper != null) ? TextUtils.Localize(enumUIMapper.Description) : TextUtils.ErrorText("Missing SettlementActionTypeUIMapper 'SettlementActionTypeEvolveOutpostToCity'"));
			ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
			// The free-first-city line is added only when the current empire has no cities, none
			// under construction, and a zero influence cost; counts of 0 and 0 with cost 0 add it,
			// while one city under construction suppresses it.
			if (currentEmpireInfo.CityCount == 0 && currentEmpireInfo.CityInConstructionCount == 0 && actionInfo.InfluenceCost == 0)
			{
				GameUtils.StringBuilder.AppendLine();
				GameUtils.StringBuilder.Append(TextUtils.Localize("%SettlementActionTypeEvolveOutpostToCityDescriptionFirstIsFree"));
			}
			evolveToCityButton.TooltipTarget.Description = GameUtils.StringBuilder.ToString();
		}

		private void EvolveToCityButton_LeftClick(SettlementActionType settlementActionType)
		{
			// The clicked action type is ignored; the order always targets the settlement GUID in
			// the current cursor snapshot.
			OrderSettlementEvolveToCity order = new OrderSettlementEvolveToCity
			{
				SettlementGUID = Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID
			};
			SandboxManager.PostOrder(order);
		}
	}
}
