/*
 * Requests the relation breakdown between a minor faction and a patron, using one request built in
 * the constructor and reused. Start clears the breakdown output before sending.
 * PropertyBreakdownOutput reads it straight from the request, so it holds the latest result until
 * the next Start.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class MinorFactionRelationEvaluationAsyncOperation : RequestAsyncOperation {
      public MinorFactionRelationEvaluationAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) {
         this.sandboxEvaluationRequest = new RequestMinorFactionRelationEvaluation();
      }

      public PropertyBreakdownOutput PropertyBreakdownOutput {
         get {
            return this.sandboxEvaluationRequest.PropertyBreakdownOutput;
         }
      }

      public void Start(int minorFactionIndex, int patronIndex) {
         base.Start();
         this.sandboxEvaluationRequest.MinorFactionIndex = minorFactionIndex;
         this.sandboxEvaluationRequest.PatronIndex = patronIndex;
         this.sandboxEvaluationRequest.PropertyBreakdownOutput.Clear();
         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      private RequestMinorFactionRelationEvaluation sandboxEvaluationRequest;
   }
}
