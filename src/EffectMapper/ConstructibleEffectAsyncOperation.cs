/*
 * Evaluates the effects and cost modifiers of a constructible definition in the sandbox,
 * optionally for a given faction. The request is created on the first Start and wired to two
 * working buffers owned by this object. The sandbox writes into those buffers, and Close converts
 * them into the EffectEvaluation and LocalizedCostModifierLineCollection exposed to callers. Each
 * Start clears the working buffers before reuse, and Reset empties the exposed results.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class ConstructibleEffectAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation {
      public ConstructibleEffectAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

      public EffectEvaluation EffectEvaluation {
         get {
            return this.effectEvaluation;
         }
      }

      public LocalizedCostModifierLineCollection LocalizedCostModifierLineCollection {
         get {
            return this.localizedCostModifierLineCollection;
         }
      }

      public void Start(ConstructibleDefinition constructibleDefinition, SimulationEntityGUID contextGuid) {
         base.Start();
         // The working buffers are cleared before sending because the same instances stay attached
         // to the request as Output and CostModifierOutput. Without this they would still hold
         // lines from the previous constructible.
         this.workingEffectEvaluation.Clear();
         this.workingCostModifierEvaluation.Clear();
         if (this.sandboxEvaluationRequest == null) {
            this.CreateRequest();
         }

         this.sandboxEvaluationRequest.ContextGuid = contextGuid;
         this.sandboxEvaluationRequest.DatatableElement = constructibleDefinition;
         // Cleared so that a faction set by the other overload on this reused request does not
         // carry over.
         this.sandboxEvaluationRequest.FactionDefinition = null;
         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      /// <summary>
      /// Same as the overload above, but it also sets a faction definition.
      /// </summary>
      public void Start(ConstructibleDefinition constructibleDefinition, SimulationEntityGUID contextGuid, FactionDefinition factionDefinition) {
         base.Start();
         this.workingEffectEvaluation.Clear();
         this.workingCostModifierEvaluation.Clear();
         if (this.sandboxEvaluationRequest == null) {
            this.CreateRequest();
         }

         this.sandboxEvaluationRequest.ContextGuid = contextGuid;
         this.sandboxEvaluationRequest.DatatableElement = constructibleDefinition;
         this.sandboxEvaluationRequest.FactionDefinition = factionDefinition;
         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      /// <summary>
      /// Only CostModifierCount is zeroed; the cost modifier entries themselves are left as they
      /// are.
      /// </summary>
      protected override void Reset() {
         this.effectEvaluation.Reset();
         this.localizedCostModifierLineCollection.CostModifierCount = 0;
         base.Reset();
      }

      protected override void Close() {
         // The working buffers are converted into the exposed fields before base.Close is called,
         // passed by ref so the fields themselves are filled.
         this.workingEffectEvaluation.FillOutputEvaluation(ref this.effectEvaluation);
         this.workingCostModifierEvaluation.FillOutput(ref this.localizedCostModifierLineCollection);
         base.Close();
      }

      private void CreateRequest() {
         // The working buffers attached here are field-initialised once, so the same two objects
         // serve every evaluation this operation sends.
         this.sandboxEvaluationRequest = new RequestConstructibleEffectEvaluation();
         this.sandboxEvaluationRequest.Output = this.workingEffectEvaluation;
         this.sandboxEvaluationRequest.CostModifierOutput = this.workingCostModifierEvaluation;
      }

      private WorkingEffectEvaluation workingEffectEvaluation = new WorkingEffectEvaluation();

      private WorkingCostModifiersEvaluation workingCostModifierEvaluation = new WorkingCostModifiersEvaluation();

      private EffectEvaluation effectEvaluation;

      private LocalizedCostModifierLineCollection localizedCostModifierLineCollection;

      private RequestConstructibleEffectEvaluation sandboxEvaluationRequest;
   }
}
