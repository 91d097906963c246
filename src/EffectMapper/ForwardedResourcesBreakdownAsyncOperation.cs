/*
 * Requests the forwarded resources breakdown for one major empire. On Close, the request's output
 * is copied into the public ForwardedResourcesEvaluation. The request is created together with
 * this object and reused for every Start.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public class ForwardedResourcesBreakdownAsyncOperation : RequestAsyncOperation
	{
		public ForwardedResourcesBreakdownAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
		{
		}

		public void Start(int majorEmpireIndex)
		{
			base.Start();
			this.breakdownRequest.EmpireIndex = majorEmpireIndex;
			base.SendRequestToSandbox(this.breakdownRequest);
		}

		protected override void Reset()
		{
			// Array.Clear sets every element back to its default while keeping the array itself.
			// With the total also zeroed, the evaluation reads as empty until the next Close fills
			// it.
			int infoCount = this.ForwardedResourcesEvaluation.ForwardedResourcesEvaluationInfos.Length;
			Array.Clear(this.ForwardedResourcesEvaluation.ForwardedResourcesEvaluationInfos, 0, infoCount);
			this.ForwardedResourcesEvaluation.TotalMoneyGained = FixedPoint.Zero;
			base.Reset();
		}

		protected override void Close()
		{
			this.breakdownRequest.Output.Fill(ref this.ForwardedResourcesEvaluation);
			base.Close();
		}

		private ForwardedResourcesAccessBreakdown breakdownRequest = new ForwardedResourcesAccessBreakdown();

		public ForwardedResourcesEvaluation ForwardedResourcesEvaluation;
	}
}
