/*
 * Evaluates the effect of unlocking an empire bonus named by a descriptor. Start clears the
 * working evaluation, creates the request on first use bound to that evaluation, sets the
 * descriptor name and sends it. Close converts the working evaluation into the value behind
 * EffectEvaluation before base.Close runs.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public class UnlockEmpireBonusEffectAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation
	{
		private IDatabase<DescriptorEvaluation> descriptorEvaluationDatabase;

		private EffectEvaluation effectEvaluation;

		public EffectEvaluation EffectEvaluation => effectEvaluation;

		private WorkingEffectEvaluation workingEffectEvaluation = new WorkingEffectEvaluation();

		private RequestUnlockEmpireBonusEffectEvaluation sandboxEvaluationRequest;

		public UnlockEmpireBonusEffectAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
			descriptorEvaluationDatabase = Databases.GetDatabase<DescriptorEvaluation>(false);
		}

		public void Start(Cyrotor.StaticString descriptorName)
		{
			Start();
			workingEffectEvaluation.Clear();
			// The request is made once and reused. Its Output keeps pointing at the same working
			// evaluation, which is never replaced.
			if (sandboxEvaluationRequest == null)
			{
				sandboxEvaluationRequest = new RequestUnlockEmpireBonusEffectEvaluation();
				sandboxEvaluationRequest.Output = workingEffectEvaluation;
			}
			sandboxEvaluationRequest.DescriptorName = descriptorName;
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			effectEvaluation.Reset();
			base.Reset();
		}

		protected override void Close()
		{
			workingEffectEvaluation.FillOutputEvaluation(ref effectEvaluation);
			base.Close();
		}
	}
}
