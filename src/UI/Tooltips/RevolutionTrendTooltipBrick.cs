/*
 * Shows one localized line about an empire's revolution trend, reading the empire from the target
 * or, failing that, from the context.
 */
using Cyrotor;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class RevolutionTrendTooltipBrick : TooltipBrick
	{
		[SerializeField]
		private UILabel trendLabel;

		public override void Unbind()
		{
			trendLabel.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			IEmpireInfoProvider empireInfoProvider = (target is IEmpireInfoProvider) ? (target as IEmpireInfoProvider) : (context as IEmpireInfoProvider);
			if (empireInfoProvider == null)
			{
				return false;
			}
			// A positive net revolution change hides this brick.
			if (empireInfoProvider.EmpireInfo.RevolutionPointNet > FixedPoint.Zero)
			{
				return false;
			}
			// A stock above zero that is shrinking reads as a fading threat. A zero stock, or a
			// net of exactly zero, reads as no threat.
			if (empireInfoProvider.EmpireInfo.RevolutionPointStock > FixedPoint.Zero && empireInfoProvider.EmpireInfo.RevolutionPointNet < FixedPoint.Zero)
			{
				trendLabel.Text = Utils.TextUtils.Localize("%RevolutionTrendThreatFadingTitle", false);
			}
			else
			{
				trendLabel.Text = Utils.TextUtils.Localize("%RevolutionTrendNoThreatTitle", false);
			}
			return true;
		}
	}
}
