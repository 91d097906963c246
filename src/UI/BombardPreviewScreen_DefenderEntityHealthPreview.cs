/*
 * Draws one health bar for a defender entity. The gauge shows the current ratio, coloured by
 * health, and an overlay marks the span a bombardment could remove, with an inner band for the
 * range between minimum and maximum damage.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using Cyrotor.Mercury.Data.UI;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Renderers;
	using UnityEngine;

	public class BombardPreviewScreen_DefenderEntityHealthPreview : UIComponent
	{
		[SerializeField]
		private LinearGauge healthGauge;


		[SerializeField]
		private UITransform deltaGroup;

		[SerializeField]
		private UITransform minDeltaGroup;


		public void Refresh(float healthRatio, FixedPoint healthMax, ref Damage damage)
		{
			this.healthGauge.MainValue = healthRatio;
			this.healthGauge.MainBarColor = Utils.DataUtils.UIMappers.Health.FindColor(healthRatio);

			bool visibility = damage.MaximumDamage > FixedPoint.Zero && healthMax > FixedPoint.Zero;

			this.deltaGroup.VisibleSelf = visibility;
			if (visibility == true)
			{
				this.deltaGroup.RightAnchor = this.deltaGroup.RightAnchor.SetPercent(healthRatio);
				// Example: ratio 0.8, maximum damage 30 and maximum health 100 give a band from
				// 0.5 to 0.8; minimum damage 10 puts the inner band's left edge at 1 - 10/30,
				// about 0.67.
				float projectedDamage = (float)(damage.MaximumDamage / healthMax);
				this.deltaGroup.LeftAnchor = this.deltaGroup.LeftAnchor.SetPercent(Mathf.Clamp01(healthRatio - projectedDamage));

				this.minDeltaGroup.LeftAnchor = this.minDeltaGroup.LeftAnchor.SetPercent(1 - Mathf.Clamp01((float)(damage.MinimumDamage / damage.MaximumDamage)));
			}
		}
	}
}
