using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	/// <summary>
	/// Shows base turns, remaining turns and an industry progress gauge; each part is hidden when
	/// its condition is false.
	/// </summary>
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
			bool flag = constructibleDurationProvider.BaseDuration > 0;
			bool flag2 = constructibleDurationProvider.RemainingProductionTurn > 0;
			// The gauge appears only for a queued item with a positive production cost.
			bool flag3 = constructibleDurationProvider.IsQueued && constructibleDurationProvider.ProductionCost > FixedPoint.Zero;
			// With nothing to show the brick reports failure rather than rendering an empty block.
			if (!(flag || flag2 || flag3))
			{
				return false;
			}
			baseTurnsLabel.UITransform.VisibleSelf = flag;
			if (flag)
			{
				string value = Utils.FormatUtils.FormatDuration(constructibleDurationProvider.BaseDuration);
				baseTurnsLabel.Text = Utils.TextUtils.Localize("%TooltipConstructibleDurationBaseTurnsFormat", value, true);
			}
			remainingTurnsLabel.UITransform.VisibleSelf = flag2;
			if (flag2)
			{
				string value2 = Utils.FormatUtils.FormatDuration(constructibleDurationProvider.RemainingProductionTurn);
				remainingTurnsLabel.Text = Utils.TextUtils.Localize("%TooltipConstructibleDurationRemainingTurnsFormat", value2, true);
			}
			// Visibility is set on every bind, so a pooled brick never keeps a section from a
			// previous target.
			industryGaugeGroup.VisibleSelf = flag3;
			if (flag3)
			{
				industryGauge.MainValue = (float)constructibleDurationProvider.CurrentProgressPercent;
				industryGauge.NextValue = (float)constructibleDurationProvider.NextProgressPercent;
				industryGauge.ShowLock = constructibleDurationProvider.IsFrozen;
				string value3 = Utils.FormatUtils.FormatAmount(constructibleDurationProvider.ProductionInvested, colored: true, Rounding.Floor, false, 0, false);
				string value4 = Utils.FormatUtils.FormatCost(constructibleDurationProvider.ProductionCost);
				industryProgressLabel.Text = Utils.TextUtils.Localize("%SettlementScreenIndustryFormat", value3, value4);
			}
			return true;
		}
	}
}
