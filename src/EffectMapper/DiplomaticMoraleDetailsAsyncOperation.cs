/*
 * Requests the morale details between two empires from the sandbox and, on Close, copies them into
 * the public DiplomaticMoralEvaluation. The request is created on the first Start and writes into
 * a working buffer owned here. Reset zeroes the counts of entries while keeping the arrays
 * allocated in the constructor.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public class DiplomaticMoraleDetailsAsyncOperation : RequestAsyncOperation
	{
		public DiplomaticMoraleDetailsAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
		{
			// The arrays are allocated once, with 22 slots for over-time deltas and 38 for instant
			// deltas. Each value array is paired with a line array of the same length.
			this.DiplomaticMoralEvaluation.DeltaOverTimeValues = new FixedPoint[22];
			this.DiplomaticMoralEvaluation.DeltaOverTimeLines = new string[22];
			this.DiplomaticMoralEvaluation.DeltaInstantValues = new FixedPoint[38];
			this.DiplomaticMoralEvaluation.DeltaInstantLines = new string[38];
		}

		public void Start(int myEmpireIndex, int otherEmpireIndex)
		{
			base.Start();
			// The buffer is cleared before the send because it remains the reused request's Output
			// from the previous call.
			this.workingEvaluation.Clear();
			if (this.sandboxEvaluationRequest == null)
			{
				this.sandboxEvaluationRequest = new RequestDiplomaticMoraleDetails();
				this.sandboxEvaluationRequest.Output = this.workingEvaluation;
			}
			this.sandboxEvaluationRequest.MyEmpireIndex = myEmpireIndex;
			this.sandboxEvaluationRequest.OtherEmpireIndex = otherEmpireIndex;
			base.SendRequestToSandbox(this.sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			// Only the counts are zeroed; the arrays keep their old contents and are not
			// reallocated.
			this.DiplomaticMoralEvaluation.DeltaOverTimeCount = 0;
			this.DiplomaticMoralEvaluation.DeltaInstantCount = 0;
			base.Reset();
		}

		protected override void Close()
		{
			this.workingEvaluation.Fill(ref this.DiplomaticMoralEvaluation);
			base.Close();
		}

		public DiplomaticMoraleEvaluation DiplomaticMoralEvaluation;

		private RequestDiplomaticMoraleDetails sandboxEvaluationRequest;

		private WorkingDiplomaticMoraleEvaluation workingEvaluation = new WorkingDiplomaticMoraleEvaluation();
	}
}
