/*
 * Collects every cost kind an item may carry into one multi-line label: production, money,
 * culture, population, units and siege work points. Bind clears the shared StringBuilder and then
 * calls one TryBind overload per kind in a fixed order. Each overload looks for its provider
 * interface on the target first and on the context second. An overload appends its icon and amount
 * only when the cost is positive and, except for siege work points, below FixedPoint.MaxValue. The
 * brick reports false when no kind produced text.
 */
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation.Costs;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class CostTooltipBrick : TooltipBrick
	{
		private StringBuilder stringBuilder = new StringBuilder();

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel costsLines;

		public override void Unbind()
		{
			costsLines.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			// The builder is a field reused across binds, so it must be emptied before the
			// overloads append to it.
			stringBuilder.Clear();
			// Target providers take precedence over context providers for each kind independently,
			// so the production cost may come from the target while the remaining stock comes from
			// the context.
			TryBind(target as IProductionCostProvider ?? (context as IProductionCostProvider), target as IRemainingProductionStockProvider ?? (context as IRemainingProductionStockProvider));
			TryBind(target as IMoneyCostProvider ?? (context as IMoneyCostProvider));
			TryBind(target as ICultureCostProvider ?? (context as ICultureCostProvider));
			TryBind(target as IPopulationCostProvider ?? (context as IPopulationCostProvider));
			TryBind(target as IUnitCostProvider ?? (context as IUnitCostProvider));
			TryBind(target as ISiegeWorkPointsCostProvider ?? (context as ISiegeWorkPointsCostProvider));
			costsLines.Text = stringBuilder.ToString();
			return !string.IsNullOrEmpty(costsLines.Text);
		}

		private void TryBind(IProductionCostProvider costProvider, IRemainingProductionStockProvider remainingProductionStockProvider)
		{
			// The production line is skipped when the cost is not above zero, is not below
			// MaxValue, or has the type None.
			if (costProvider == null || !(costProvider.ProductionCost > FixedPoint.Zero) || !(costProvider.ProductionCost < FixedPoint.MaxValue) || costProvider.ProductionCostType == ProductionCostType.None)
			{
				return;
			}
			ProductionCostType productionCostType = costProvider.ProductionCostType;
			switch (productionCostType)
			{
			case ProductionCostType.Industry:
			case ProductionCostType.IndustryFixed:
				stringBuilder.AppendInNewLine("[IndustryColored] ", "\n");
				string totalCostText = Utils.FormatUtils.FormatCost(costProvider.ProductionCost);
				if (remainingProductionStockProvider != null && remainingProductionStockProvider.RemainingProductionStock > FixedPoint.Zero)
				{
					// Stock covers part or all of the cost. With a cost of 100 and a stock of 30,
					// stockUsed is 30 and remainingCost is 70. With a stock of 150, stockUsed is
					// capped at 100 and remainingCost is 0.
					FixedPoint stockUsed = FixedPoint.Min(costProvider.ProductionCost, remainingProductionStockProvider.RemainingProductionStock);
					string stockUsedText = Utils.FormatUtils.FormatAmount(stockUsed, colored: true, Rounding.Floor, false, 0, false);
					FixedPoint remainingCost = costProvider.ProductionCost - stockUsed;
					string remainingCostText = Utils.FormatUtils.FormatCost(remainingCost);
					stringBuilder.Append(Utils.TextUtils.Localize("%TooltipProductionCostWithRemainingStockFormat", remainingCostText, totalCostText, stockUsedText));
				}
				else
				{
					stringBuilder.Append(totalCostText);
				}
				break;
			// For TurnsToCompletion, the ProductionCost value is shown behind a turn icon.
			case ProductionCostType.TurnsToCompletion:
				stringBuilder.AppendInNewLine("[turn] ", "\n");
				stringBuilder.Append(Utils.FormatUtils.FormatCost(costProvider.ProductionCost));
				break;
			// Infinite shows only the infinity character, with no amount.
			case ProductionCostType.Infinite:
				stringBuilder.AppendInNewLine(TextUtils.InfinityCharacter, "\n");
				break;
			// Any other type logs an error and adds nothing to the builder.
			default:
				Diagnostics.LogError(typeof(ProductionCostType).Name + " value '" + costProvider.ProductionCostType.ToString() + "' is not handled. Please handle it.");
				break;
			}
		}

		private void TryBind(IMoneyCostProvider moneyCostProvider)
		{
			if (moneyCostProvider != null && moneyCostProvider.MoneyInstantCost > FixedPoint.Zero && moneyCostProvider.MoneyInstantCost < FixedPoint.MaxValue)
			{
				stringBuilder.AppendInNewLine("[MoneyColored] ", "\n");
				FixedPoint leftValue = Utils.GameUtils.GetCurrentEmpireInfo().MoneyStock;
				// The affordability flag compares the current empire's money stock with the cost.
				// For example, a stock of 40 against a cost of 50 passes false.
				stringBuilder.Append(Utils.FormatUtils.FormatMoneyCost(moneyCostProvider.MoneyInstantCost, leftValue >= moneyCostProvider.MoneyInstantCost, colored: false, withSpace: true, ""));
			}
		}

		private void TryBind(ICultureCostProvider cultureCostProvider)
		{
			if (cultureCostProvider != null && cultureCostProvider.CultureInstantCost > FixedPoint.Zero && cultureCostProvider.CultureInstantCost < FixedPoint.MaxValue)
			{
				stringBuilder.AppendInNewLine("[CultureColored] ", "\n");
				string cultureCostText = Utils.FormatUtils.FormatCultureCost(cultureCostProvider.CultureInstantCost);
				// Unaffordable culture costs are wrapped by FormatAsUnaffordable.
				stringBuilder.Append(cultureCostProvider.CanAffordCultureCost ? cultureCostText : Utils.FormatUtils.FormatAsUnaffordable(cultureCostText));
			}
		}

		private void TryBind(IPopulationCostProvider populationCostProvider)
		{
			if (populationCostProvider != null && populationCostProvider.PopulationInstantCost > FixedPoint.Zero && populationCostProvider.PopulationInstantCost < FixedPoint.MaxValue)
			{
				stringBuilder.AppendInNewLine("[Population] ", "\n");
				// The population cost is negated before formatting; if it cannot be afforded, the
				// text is wrapped as unaffordable.
				string populationCostText = Utils.FormatUtils.FormatPopulationCost(-populationCostProvider.PopulationInstantCost);
				stringBuilder.Append(populationCostProvider.CanAffordPopulationCost ? populationCostText : Utils.FormatUtils.FormatAsUnaffordable(populationCostText));
			}
		}

		private void TryBind(IUnitCostProvider unitCostProvider)
		{
			if (unitCostProvider != null && unitCostProvider.UnitInstantCost > FixedPoint.Zero && unitCostProvider.UnitInstantCost < FixedPoint.MaxValue)
			{
				stringBuilder.AppendInNewLine("[MilitaryUnit] ", "\n");
				// Unit costs use the population cost formatter, also negated, and have no
				// affordability check.
				stringBuilder.Append(Utils.FormatUtils.FormatPopulationCost(-unitCostProvider.UnitInstantCost));
			}
		}

		private void TryBind(ISiegeWorkPointsCostProvider siegeWorkPointsCostProvider)
		{
			if (siegeWorkPointsCostProvider == null)
			{
				return;
			}
			// Siege work points need only a positive value; no MaxValue bound applies. They are
			// formatted with Rounding.Round, whereas the stock used in the production line uses
			// Floor.
			FixedPoint fixedPoint = siegeWorkPointsCostProvider?.SiegeWorkPointsCost ?? FixedPoint.Zero;
			if (fixedPoint <= FixedPoint.Zero)
			{
				return;
			}
			stringBuilder.AppendInNewLine("[SiegeWorkPoints] ", "\n");
			string value = Utils.FormatUtils.FormatAmount(fixedPoint, colored: true, Rounding.Round, false, 0, false);
			stringBuilder.Append(value);
		}
	}
}
