/*
 * Shows a military force's health on a gauge and a label. Negative inputs are clamped to zero, the
 * gauge's next value stacks regeneration on top of health, and the bar color comes from the health
 * UI mapper.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class HealthBar : UIComponent
	{
		[SerializeField]
		private LinearGauge healthGauge;

		[SerializeField]
		private UILabel healthValue;

		public void Refresh(FixedPoint healthRatio, FixedPoint healthRegenRatio)
		{
			FixedPoint clampedHealthRatio = FixedPoint.Max(healthRatio, FixedPoint.Zero);
			FixedPoint clampedRegenRatio = FixedPoint.Max(healthRegenRatio, FixedPoint.Zero);
			healthGauge.MainValue = (float)clampedHealthRatio;
			// For example, health 0.6 and regen 0.1 give a main value of 0.6 and a next value of
			// 0.7.
			healthGauge.NextValue = (float)clampedHealthRatio + (float)clampedRegenRatio;
			healthGauge.MainBarColor = Utils.DataUtils.UIMappers.Health.FindColor((float)clampedHealthRatio);
			healthValue.Text = Utils.GameUtils.MilitaryForce.GetFormattedHealthRatio(clampedHealthRatio, true);
		}
	}
}
