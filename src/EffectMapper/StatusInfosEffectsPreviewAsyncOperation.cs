/*
 * Previews the effects of a status definition applied for a given duration. The constructor builds
 * one request bound to the working status and cost-modifier buffers. Each Start clears those
 * buffers, sets the definition name and duration, and sends the same request again. Close converts
 * the buffers into the values behind the two properties, and Reset empties those values.
 */
using System;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public class StatusInfosEffectsPreviewAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation
	{
		private EffectEvaluation effectEvaluation;

		private LocalizedCostModifierLineCollection localizedCostModifierLineCollection;

		public EffectEvaluation EffectEvaluation => effectEvaluation;

		public LocalizedCostModifierLineCollection LocalizedCostModifierLineCollection => localizedCostModifierLineCollection;

		private StatusEvaluations workingEffectEvaluation = new StatusEvaluations();

		private WorkingCostModifiersEvaluation workingCostModifierEvaluation = new WorkingCostModifiersEvaluation();

		private RequestStatusInfosEffectsPreview sandboxEvaluationRequest;

		public StatusInfosEffectsPreviewAsyncOperation(Action<RequestAsyncOperation> dismissAction)
			: base(dismissAction)
		{
			// The request is built here rather than on the first Start, so it always exists and
			// Start needs no null check.
			sandboxEvaluationRequest = new RequestStatusInfosEffectsPreview();
			sandboxEvaluationRequest.Output = workingEffectEvaluation;
			sandboxEvaluationRequest.CostModifierOutput = workingCostModifierEvaluation;
		}

		public void Start(Cyrotor.StaticString statusDefinitionName, int duration)
		{
			Start();
			workingCostModifierEvaluation.Clear();
			workingEffectEvaluation.LocalizedEffects.Clear();
			sandboxEvaluationRequest.StatusDefinitionName = statusDefinitionName;
			sandboxEvaluationRequest.StatusDuration = duration;
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			effectEvaluation.Reset();
			localizedCostModifierLineCollection.CostModifierCount = 0;
			base.Reset();
		}

		protected override void Close()
		{
			workingEffectEvaluation.FillOutputEvaluation(ref effectEvaluation);
			workingCostModifierEvaluation.FillOutput(ref localizedCostModifierLineCollection);
			base.Close();
		}
	}
}
