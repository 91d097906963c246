/*
 * Fills a block of battle losses for one battle group: dead units, dead population when the battle
 * was a siege, destroyed extensions, and the shares of health and combat strength lost. Load finds
 * the block's height animation. On each show, that animation is set to run from zero up to the
 * content's wanted height, so Load must run before the first show.
 */
using Cyrotor.Framework.Localization;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Utils = Cyrotor.Mercury.UI.Utils;
using H = Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class BattleAftermathBreakdownItem : UIShowable
	{
		#region Fields

		[SerializeField] private UILabel numberOfDeadUnitsLabel;
		[SerializeField] private UILabel numberOfDeadPopulationLabel;
		[SerializeField] private UILabel numberOfDestroyedExtensionLabel;
		[SerializeField] private UILabel percentageNumberOfLostHealthLabel;
		[SerializeField] private UILabel percentageOfLostCombatStrengthLabel;

		private IUIAnimationItem luxuryHeightAnimationItem;

		#endregion

		#region Properties

		#endregion

		#region Methods

		public void Bind(ref Cyrotor.Mercury.Interop.BattleAftermathInfo aftermathInfo, ref Cyrotor.Mercury.Interop.BattleGroupAftermathInfo groupInfo)
		{
			this.numberOfDeadUnitsLabel.Text = Utils.TextUtils.Localize("%BattleAftermathBreakdownNumberOfDeadUnitsTitle", (float)groupInfo.NumberOfDeadUnits, true);
			// Population losses only apply to a siege. Otherwise the label is hidden and its text
			// is left as it was.
			this.numberOfDeadPopulationLabel.UITransform.VisibleSelf = aftermathInfo.WasSiege;
			if (this.numberOfDeadPopulationLabel.UITransform.VisibleSelf)
			{
				this.numberOfDeadPopulationLabel.Text = Utils.TextUtils.Localize("%BattleAftermathBreakdownNumberOfDeadPopulationTitle", (float)groupInfo.NumberOfDeadPopulation, true);
			}
			this.numberOfDestroyedExtensionLabel.Text = Utils.TextUtils.Localize("%BattleAftermathBreakdownNumberOfDestroyedExtensionTitle", (float)groupInfo.NumberOfDestroyedExtensions, true);

			// Health ratios are subtracted, e.g. 0.8 before and 0.3 after give 0.5. A gain would
			// be negative and is clamped to 0, and the result never exceeds 1.
			Cyrotor.FixedPoint lostHealthRatio = groupInfo.HealthRatioBeforeBattle - groupInfo.HealthRatioAfterBattle;
			lostHealthRatio = Cyrotor.FixedPoint.Clamp(lostHealthRatio, Cyrotor.FixedPoint.Zero, Cyrotor.FixedPoint.One);
			string lostHealthRatioFormatted = Utils.FormatUtils.FormatAmount(lostHealthRatio, false, H.Rounding.NEAREST, false, 0, true);
			this.percentageNumberOfLostHealthLabel.Text = Utils.TextUtils.Localize("%BattleAftermathBreakdownPercentageOfLostHealthTitle", lostHealthRatioFormatted, true);

			// Combat strength is compared as after over before, then turned into the lost share.
			// For example, 150 of 200 gives 0.75, and 1 - 0.75 = 0.25; unlike health, this value
			// is not clamped.
			Cyrotor.FixedPoint combatStrengthRatio = groupInfo.CombatStrengthAfterBattle / groupInfo.CombatStrengthBeforeBattle;
			combatStrengthRatio = 1 - combatStrengthRatio;
			string lostCombatStrengthRatioFormatted = Utils.FormatUtils.FormatAmount(combatStrengthRatio, false, H.Rounding.NEAREST, false, 0, true);
			this.percentageOfLostCombatStrengthLabel.Text = Utils.TextUtils.Localize("%BattleAftermathBreakdownPercentageOfLostCombatStrengthTitle", lostCombatStrengthRatioFormatted, true);
		}

		public void Unbind()
		{ }

		protected override void Load()
		{
			base.Load();
			this.luxuryHeightAnimationItem = H.AnimationUtils.FindItem<UIAnimationHeightItem>(this, null);
		}

		protected override void Unload()
		{
			this.luxuryHeightAnimationItem = null;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The height range is reset on every show so that it matches the current wanted height
			// of the filled labels.
			this.luxuryHeightAnimationItem.SetMin<float>(0f);
			this.luxuryHeightAnimationItem.SetMax<float>(this.UITransform.GetWantedHeight());
		}

		protected override void OnEndHide(bool instant)
		{
			this.Unbind();
			base.OnEndHide(instant);
		}

		#endregion
	}
}
