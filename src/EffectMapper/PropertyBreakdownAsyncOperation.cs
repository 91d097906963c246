/*
 * Requests the breakdown of a named property on a simulation entity, optionally narrowed to a
 * sub-property, with options passed through to the sandbox. The request is created in the
 * constructor and reused. Both Start overloads rewrite every input and clear the output before
 * sending. PropertyBreakdownOutput reads the result directly from the request.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class PropertyBreakdownAsyncOperation : RequestAsyncOperation {
      public PropertyBreakdownAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) {
         this.sandboxEvaluationRequest = new RequestPropertyBreakdownEvaluation();
      }

      public PropertyBreakdownOutput PropertyBreakdownOutput
      {
         get
         {
             return this.sandboxEvaluationRequest.PropertyBreakdownOutput;
         }
      }

      public void Start(SimulationEntityGUID entityGuid, string propertyName, BreakdownOptions options) {
         base.Start();
         this.sandboxEvaluationRequest.SimulationEntityGuid = entityGuid;
         this.sandboxEvaluationRequest.PropertyName = propertyName;
         // The sub-property is set to string.Empty so that a sub-property from an earlier call of
         // the other overload does not narrow this breakdown.
         this.sandboxEvaluationRequest.SubPropertyName = string.Empty;
         this.sandboxEvaluationRequest.Options = options;

         // The output is cleared before sending, so when the request closes it holds only this
         // property's breakdown.
         this.sandboxEvaluationRequest.PropertyBreakdownOutput.Clear();

         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      /// <summary>
      /// This overload works like the one above but takes an explicit sub-property. Every input is
      /// rewritten, so nothing from the previous call remains on the request.
      /// </summary>
      public void Start(SimulationEntityGUID settlementEntityGuid, string propertyName, string subPropertyName, BreakdownOptions options) {
         base.Start();
         this.sandboxEvaluationRequest.SimulationEntityGuid = settlementEntityGuid;
         this.sandboxEvaluationRequest.PropertyName = propertyName;
         this.sandboxEvaluationRequest.SubPropertyName = subPropertyName;
         this.sandboxEvaluationRequest.Options = options;
         this.sandboxEvaluationRequest.PropertyBreakdownOutput.Clear();
         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      /// <summary>
      /// The output is cleared when the operation is dismissed, so it stays readable after the
      /// close.
      /// </summary>
      protected override void Reset() {
         base.Reset();
         this.sandboxEvaluationRequest.PropertyBreakdownOutput.Clear();
      }

      private RequestPropertyBreakdownEvaluation sandboxEvaluationRequest;
   }
}
