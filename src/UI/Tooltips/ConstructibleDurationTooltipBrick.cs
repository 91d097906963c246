/*
 * Fills a tooltip section with a constructible's base duration in turns, its remaining production
 * turns and, for a queued item with a positive production cost, an industry gauge with an
 * "invested / cost" label. Bind first lets the base brick accept the call. It then requires the
 * target to supply duration data and passes it to BindDuration. BindDuration sets the visibility
 * of each of the three parts separately and reports whether any part is shown.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ConstructibleDurationTooltipBrick : TooltipBrick
	{
		[SerializeField]
		private UILabel baseTurnsLabel;
		[SerializeField]
		private UILabel remainingTurnsLabel;
		[SerializeField]
		private UITransform industryGaugeGroup;
		[SerializeField]
		private LinearGauge industryGauge;
		[SerializeField]
		private UILabel industryProgressLabel;

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			IConstructibleDurationProvider constructibleDurationProvider = target as IConstructibleDurationProvider;
			if (constructibleDurationProvider == null)
			{
				return false;
			}
			return BindDuration(constructibleDurationProvider);
		}

		private bool BindDuration(IConstructibleDurationProvider constructibleDurationProvider)
		{
			bool hasBaseDuration = constructibleDurationProvider.BaseDuration > 0;
			bool hasRemainingTurns = constructibleDurationProvider.RemainingProductionTurn > 0;
			bool showsIndustryGauge = constructibleDurationProvider.IsQueued && constructibleDurationProvider.ProductionCost > FixedPoint.Zero;
			// If none of the three parts would appear, the method returns false so that an empty
			// section is not shown. For example, a base duration of 0, no remaining turns and an
			// unqueued item return false before any label is touched.
			if (!(hasBaseDuration || hasRemainingTurns || showsIndustryGauge))
			{
				return false;
			}
			// Visibility is set on every bind, not only when a value exists, so a label filled for
			// an earlier target is hidden when the new target lacks that value.
			baseTurnsLabel.UITransform.VisibleSelf = hasBaseDuration;
			if (hasBaseDuration)
			{
				string baseTurns = Utils.FormatUtils.FormatDuration(constructibleDurationProvider.BaseDuration);
				baseTurnsLabel.Text = Utils.TextUtils.Localize("%TooltipConstructibleDurationBaseTurnsFormat", baseTurns, true);
			}
			remainingTurnsLabel.UITransform.VisibleSelf = hasRemainingTurns;
			if (hasRemainingTurns)
			{
				string remainingTurns = Utils.FormatUtils.FormatDuration(constructibleDurationProvider.RemainingProductionTurn);
				remainingTurnsLabel.Text = Utils.TextUtils.Localize("%TooltipConstructibleDurationRemainingTurnsFormat", remainingTurns, true);
			}
			industryGaugeGroup.VisibleSelf = showsIndustryGauge;
			if (showsIndustryGauge)
			{
				// MainValue holds the progress already reached and NextValue the projected
				// progress, both cast from the provider's values to float for the gauge.
				industryGauge.MainValue = (float)constructibleDurationProvider.CurrentProgressPercent;
				industryGauge.NextValue = (float)constructibleDurationProvider.NextProgressPercent;
				// The gauge shows its lock when the provider reports the construction as frozen.
				industryGauge.ShowLock = constructibleDurationProvider.IsFrozen;
				// The invested amount uses Rounding.Floor, while the cost goes through FormatCost;
				// both fill the industry format key.
				string productionInvested = Utils.FormatUtils.FormatAmount(constructibleDurationProvider.ProductionInvested, colored: true, Rounding.Floor, false, 0, false);
				string productionCost = Utils.FormatUtils.FormatCost(constructibleDurationProvider.ProductionCost);
				industryProgressLabel.Text = Utils.TextUtils.Localize("%SettlementScreenIndustryFormat", productionInvested, productionCost);
			}
			return true;
		}
	}
}
