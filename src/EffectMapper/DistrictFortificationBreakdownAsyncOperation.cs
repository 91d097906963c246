/*
 * Requests a breakdown of a district's fortification, identified by settlement and district GUIDs,
 * and exposes the resulting parts list straight from the request. The request is built in the
 * constructor and reused. Each Start clears the parts list before sending, so the list holds only
 * the current district's parts.
 */
using System;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.EffectMapper
{
	public class DistrictFortificationBreakdownAsyncOperation : RequestAsyncOperation
	{
		public DistrictFortificationBreakdownAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
		{
			this.sandboxEvaluationRequest = new RequestDistrictFortificationBreakdownEvaluation();
		}

		public ListOfStruct<PropertyBreakdownPart> PropertyBreakdownParts
		{
			get
			{
                return this.sandboxEvaluationRequest?.PropertyBreakdownParts;
			}
		}

		public void Start(SimulationEntityGUID settlementGuid, SimulationEntityGUID districtGuid)
		{
			base.Start();
            
			this.sandboxEvaluationRequest.SettlementGuid = settlementGuid;
			this.sandboxEvaluationRequest.DistrictGuid = districtGuid;

            // The list is cleared after the GUIDs are set but before sending, so parts from a
            // previous district do not mix with this result.
            this.sandboxEvaluationRequest.PropertyBreakdownParts.Clear();

			base.SendRequestToSandbox(this.sandboxEvaluationRequest);
		}

		protected override void Close()
		{
			base.Close();
		}

		private RequestDistrictFortificationBreakdownEvaluation sandboxEvaluationRequest;
	}
}
