/*
 * Evaluates the effects of a diplomatic agreement category at a given level in the sandbox. The
 * request is created on the first Start and given this object's working buffer as its Output, so
 * the sandbox writes there. Close converts that buffer into EffectEvaluation, and Reset empties
 * the converted result.
 */
using System;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.EffectMapper
{
	public class DiplomaticAbilityEffectAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation
	{
		public DiplomaticAbilityEffectAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
		{
			this.descriptorEvaluationDatabase = Databases.GetDatabase<DescriptorEvaluation>(false);
		}

		public EffectEvaluation EffectEvaluation
		{
			get
			{
				return this.effectEvaluation;
			}
		}

		public void Start(AgreementCategory category, int level)
		{
			base.Start();
			// The buffer is cleared before every send because it stays attached to the reused
			// request across calls and would otherwise still hold the previous category's effects.
			this.workingEffectEvaluation.Clear();
			if (this.sandboxEvaluationRequest == null)
			{
				this.sandboxEvaluationRequest = new RequestDiplomaticAbilityEffectEvaluation();
				this.sandboxEvaluationRequest.Output = this.workingEffectEvaluation;
			}
			this.sandboxEvaluationRequest.Category = category;
			this.sandboxEvaluationRequest.Level = level;
			base.SendRequestToSandbox(this.sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			this.effectEvaluation.Reset();
			base.Reset();
		}

		protected override void Close()
		{
			this.workingEffectEvaluation.FillOutputEvaluation(ref this.effectEvaluation);
			base.Close();
		}

		private WorkingEffectEvaluation workingEffectEvaluation = new WorkingEffectEvaluation();

		private EffectEvaluation effectEvaluation;

		private IDatabase<DescriptorEvaluation> descriptorEvaluationDatabase;

		private RequestDiplomaticAbilityEffectEvaluation sandboxEvaluationRequest;
	}
}
