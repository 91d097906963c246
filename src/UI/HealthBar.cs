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
			// Negative ratios are clamped to zero so the bar never draws below empty.
			FixedPoint fixedPoint = FixedPoint.Max(healthRatio, FixedPoint.Zero);
			FixedPoint fixedPoint2 = FixedPoint.Max(healthRegenRatio, FixedPoint.Zero);
			healthGauge.MainValue = (float)fixedPoint;
			// The next value stacks regeneration on top of the current health; for example 0.6
			// health with 0.3 regen gives 0.9.
			healthGauge.NextValue = (float)fixedPoint + (float)fixedPoint2;
			// The colour follows only the current health, not the regeneration.
			healthGauge.MainBarColor = Utils.DataUtils.UIMappers.Health.FindColor((float)fixedPoint);
			healthValue.Text = Utils.GameUtils.MilitaryForce.GetFormattedHealthRatio(fixedPoint, true);
		}
	}
}
