/*
 * Lists the effects that unlocking an empire bonus would grant, one per line. Bind asks the effect
 * mapper service to evaluate the target's descriptor name. BindRequestedData then writes the full
 * effect lines first and the simple effect lines after them. Unbind hides and empties the label.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Renderers;
using System;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class UnlockEmpireBonusEffectsTooltipBrick : AsyncTooltipBrick<UnlockEmpireBonusEffectAsyncOperation>
	{
		[SerializeField]
		private UILabel effectsLabel;

		/// <summary>
		/// A builder owned by this brick, kept apart from the shared GameUtils one.
		/// </summary>
		private StringBuilder stringBuilder = new StringBuilder();

		public override void Unbind()
		{
			effectsLabel.UITransform.VisibleSelf = false;
			effectsLabel.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			if (!(target is IUnlockEmpireBonusProvider unlockEmpireBonusProvider))
			{
				return false;
			}
			StaticString descriptorName = unlockEmpireBonusProvider.DescriptorName;
			// Without a descriptor name no evaluation is requested and the bind fails.
			if (StaticString.IsNullOrEmpty(descriptorName))
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			TrackAsyncOperation(service.GetUnlockEmpireBonusEffects(descriptorName).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(UnlockEmpireBonusEffectAsyncOperation request)
		{
			int effectCount = request.EffectEvaluation.EffectCount;
			int simpleEffectsCount = request.EffectEvaluation.SimpleEffectsCount;
			// With no effects of either kind the result is rejected, and the label stays hidden
			// from Unbind.
			if (effectCount + simpleEffectsCount == 0)
			{
				return false;
			}
			stringBuilder.Length = 0;
			for (int i = 0; i < effectCount; i++)
			{
				stringBuilder.AppendLine(request.EffectEvaluation.EffectLines[i]);
			}
			for (int j = 0; j < simpleEffectsCount; j++)
			{
				stringBuilder.AppendLine(request.EffectEvaluation.SimpleEffectLines[j]);
			}
			// AppendLine leaves a line break after the last effect, and trimming removes it so the
			// label has no trailing empty line.
			effectsLabel.Text = stringBuilder.ToString().TrimEnd('\r', '\n');
			effectsLabel.UITransform.VisibleSelf = true;
			return true;
		}
	}
}
