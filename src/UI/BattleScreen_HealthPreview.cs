/*
 * Shows a unit's health gauge together with the band of health an attack would remove. The gauge
 * takes the ratio and its health colour. The delta group runs from the health left after maximum
 * damage up to the current health. Inside it, the minimum-damage part is anchored proportionally.
 * Labels show the damage as negative whole amounts, and the split minimum/maximum layout is used
 * only when the two differ.
 */
using Cyrotor;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_HealthPreview : UIComponent
	{
		#region Fields - Serialized

		// UI Components
		[UnityEngine.SerializeField]
		private LinearGauge healthGauge;
		[UnityEngine.SerializeField]
		private UITransform deltaGroup;

		// Delta Group
		[UnityEngine.SerializeField]
		private UITransform minDeltaGroup;

		[UnityEngine.SerializeField]
		private UILabel minDamageTitle;

		[UnityEngine.SerializeField]
		private UILabel minDamageLabel;

		[UnityEngine.SerializeField]
		private UITransform minMaxSeparator;

		[UnityEngine.SerializeField]
		private UILabel maxDamageLabel;
				
		#endregion
		#region Methods			
		
		public void Refresh(float healthRatio, FixedPoint healthMax, in Damage damage)
		{
			// UI Components
			this.healthGauge.MainValue = healthRatio;
			this.healthGauge.MainBarColor = Utils.DataUtils.UIMappers.Health.FindColor(healthRatio);

			// Damage Delta
			bool hasDamage = damage.MaximumDamage > FixedPoint.Zero && healthMax > FixedPoint.Zero;
			bool hasMinMax = damage.MaximumDamage != damage.MinimumDamage;
			this.deltaGroup.VisibleSelf = hasDamage;
			if (hasDamage)
			{
				// Example: ratio 0.8, healthMax 100, maximum 30, minimum 10 gives right anchor
				// 0.8, left anchor 0.8 - 0.3 = 0.5, and minDeltaGroup left anchor 1 - 10/30 ≈
				// 0.67. Damage beyond the remaining health clamps the left anchor to 0.
				this.deltaGroup.RightAnchor = this.deltaGroup.RightAnchor.SetPercent(healthRatio);
				
				float maxDamageDelta = (float)(damage.MaximumDamage / healthMax);
				this.deltaGroup.LeftAnchor = deltaGroup.LeftAnchor.SetPercent(Mathf.Clamp01(healthRatio - maxDamageDelta));

				this.minDeltaGroup.LeftAnchor = minDeltaGroup.LeftAnchor.SetPercent(1.0f - Mathf.Clamp01((float)(damage.MinimumDamage / damage.MaximumDamage)));
			}

			// Computed even without damage, so the separator and maximum label track hasMinMax
			// whether or not the delta group is shown.
			this.minMaxSeparator.VisibleSelf = hasMinMax;
			this.maxDamageLabel.UITransform.VisibleSelf = hasMinMax;

			// With equal minimum and maximum, only the minimum label is shown, under the
			// single-damage title.
			this.minDamageTitle.Text = hasMinMax ? "%BattleAttackPreviewDamageMinTitle" : "%BattleAttackPreviewDamageTitle";
			// Negated so the amount reads as a loss, rounded to the nearest integer.
			this.minDamageLabel.Text = Utils.FormatUtils.FormatAmount(-damage.MinimumDamage, round: Cyrotor.Mercury.UI.Helpers.Rounding.NearestInt);
			this.maxDamageLabel.Text = Utils.FormatUtils.FormatAmount(-damage.MaximumDamage, round: Cyrotor.Mercury.UI.Helpers.Rounding.NearestInt);
		}

		#endregion
	}
}
