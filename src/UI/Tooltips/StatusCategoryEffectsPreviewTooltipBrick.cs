/*
 * Previews the effects a status would have, given its name and duration. Bind requests the preview
 * from the effect-mapper service. BindRequestedData writes the effect lines and cost-modifier
 * lines into the shared game builder, and shows or hides the label and separator together.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class StatusCategoryEffectsPreviewTooltipBrick : AsyncTooltipBrick<StatusInfosEffectsPreviewAsyncOperation>
	{
		[SerializeField]
		private UITransform separatorTransform;

		[SerializeField]
		private UILabel effectsLabel;

		public override void Unbind()
		{
			effectsLabel.UITransform.VisibleSelf = false;
			effectsLabel.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			if (!(target is IStatusWithDurationProvider statusWithDurationProvider))
			{
				return false;
			}
			// An empty status name stops the bind before any request is made.
			if (StaticString.IsNullOrEmpty(statusWithDurationProvider.StatusDefinitionName))
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			TrackAsyncOperation(service.GetStatusEffectsPreview(statusWithDurationProvider.StatusDefinitionName, statusWithDurationProvider.StatusDuration).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(StatusInfosEffectsPreviewAsyncOperation request)
		{
			// The shared builder is cleared first, because other code also writes to it.
			Utils.GameUtils.StringBuilder.Clear();
			request.EffectEvaluation.BuildEffectsString(Utils.GameUtils.StringBuilder);
			request.LocalizedCostModifierLineCollection.BuildCostModifiersString(Utils.GameUtils.StringBuilder);
			// The separator follows the label, so an empty preview leaves no lone divider.
			bool hasEffects = Utils.GameUtils.StringBuilder.Length > 0;
			separatorTransform.VisibleSelf = hasEffects;
			effectsLabel.UITransform.VisibleSelf = hasEffects;
			effectsLabel.Text = Utils.GameUtils.StringBuilder.ToString();
			// The brick stays shown even when it has no effects.
			return true;
		}
	}
}
