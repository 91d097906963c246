/*
 * Shows a live unit's veterancy: the effects already earned with the current level, progress
 * toward the next level with that level's effects, and a max-level notice. Bind needs a valid unit
 * GUID and requests the veterancy evaluation from the effect mapper service. BindRequestedData
 * fills the shared GameUtils.StringBuilder twice, clearing it before each use. Each effects group
 * is given the text before the builder is cleared again.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
	public class VeterancyEffectsStatTooltipBrick : AsyncTooltipBrick<VeterancyEffectsAsyncOperation>
	{
		[SerializeField]
		private EffectsGroup alreadyAppliedEffects;

		[SerializeField]
		private UILabel currentVeterancyLevelLabel;

		[SerializeField]
		private LinearGauge experienceGauge;

		[SerializeField]
		private UILabel currentExperiencePointLabel;

		[SerializeField]
		private EffectsGroup nextLevelEffects;

		[SerializeField]
		private UILabel reachedMaxLevelLabel;

		public override void Unbind()
		{
			// Both effects groups are emptied so a rebind never shows effects from an earlier
			// unit.
			alreadyAppliedEffects.ClearEffects();
			nextLevelEffects.ClearEffects();
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			if (!(target is IUnitGUIDProvider unitGUIDProvider))
			{
				return false;
			}
			if (!unitGUIDProvider.UnitGUID.IsValid)
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			TrackAsyncOperation(service.GetVeterancyEffectsAsyncOperation(unitGUIDProvider.UnitGUID).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(VeterancyEffectsAsyncOperation asyncOperation)
		{
			GameUtils.StringBuilder.Clear();
			asyncOperation.AlreadyAppliedEffectsEffectEvaluation.BuildEffectsString(GameUtils.StringBuilder);
			alreadyAppliedEffects.SetEffects(GameUtils.StringBuilder);
			// The current-level line appears only when the unit already has applied veterancy
			// effects. The test reads the builder before it is cleared for the next-level text.
			currentVeterancyLevelLabel.UITransform.VisibleSelf = GameUtils.StringBuilder.Length > 0;
			if (currentVeterancyLevelLabel.UITransform.VisibleSelf)
			{
				string text = (currentVeterancyLevelLabel.Text = TextUtils.Localize("%VeterancySingleStatTooltipBrickCurrentVeterancyLevelDescription", FormatUtils.FormatAmount(asyncOperation.VeterancyEvaluation.CurrentVeterancyLevel)));
			}
			FixedPoint experienceRange = asyncOperation.VeterancyEvaluation.UpperExperienceThreshold - asyncOperation.VeterancyEvaluation.LowerExperienceThreshold;
			// Progress is shown only when the thresholds leave a positive range and the unit is
			// below max level. For example, thresholds 100 and 100 hide the gauge, its label and
			// the next-level effects.
			bool hasNextLevel = experienceRange > FixedPoint.Zero && !asyncOperation.VeterancyEvaluation.IsMaxLevel;
			experienceGauge.UITransform.VisibleSelf = hasNextLevel;
			currentExperiencePointLabel.UITransform.VisibleSelf = hasNextLevel;
			nextLevelEffects.UITransform.VisibleSelf = hasNextLevel;
			if (hasNextLevel)
			{
				GameUtils.StringBuilder.Clear();
				asyncOperation.NextEffectToBeUnlockedEffectEvaluation.BuildEffectsString(GameUtils.StringBuilder);
				nextLevelEffects.SetEffects(GameUtils.StringBuilder);
				// The fill is current experience over the range, clamped to 0..1. For example, 30
				// over a range of 120 gives 0.25, and 150 over 120 is capped at 1.
				FixedPoint mainValue = FixedPoint.Clamp(asyncOperation.VeterancyEvaluation.CurrentExperience / experienceRange, FixedPoint.Zero, FixedPoint.One);
				experienceGauge.MainValue = (float)mainValue;
				experienceGauge.NextValue = 0f;
				currentExperiencePointLabel.Text = TextUtils.Localize("%VeterancySingleStatTooltipBrickCurrentExperiencePointsFormat", FormatUtils.FormatRatio(asyncOperation.VeterancyEvaluation.CurrentExperience, experienceRange));
			}
			// The max-level label depends only on IsMaxLevel. A zero range below max level
			// therefore shows neither the progress parts nor this label.
			reachedMaxLevelLabel.UITransform.VisibleSelf = asyncOperation.VeterancyEvaluation.IsMaxLevel;
			return true;
		}
	}
}
