/*
 * Evaluates how a narrative event choice would change a major empire's ideology. It returns
 * current and preview axis infos, plus the effects and cost modifiers that would be lost and
 * gained. The request is built once and reused. On Close its four working outputs are converted
 * into this object's fields and then cleared, and Reset empties those converted fields. Results
 * are exposed as ref returns, so callers reach the stored fields directly.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class NarrativeEventChoiceIdeologyEffectsAsyncOperation : RequestAsyncOperation {
      public NarrativeEventChoiceIdeologyEffectsAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) {
         this.sandboxEvaluationRequest = new RequestNarrativeEventChoiceIdeologyEffects();
      }

      /// <summary>
      /// These arrays are returned straight from the request, so they show whatever the sandbox
      /// wrote on the latest evaluation.
      /// </summary>
      public IdeologicalAxisInfo[] CurrentAxisInfos {
         get {
            return this.sandboxEvaluationRequest.CurrentAxisInfos;
         }
      }

      public IdeologicalAxisInfo[] PreviewAxisInfos {
         get {
            return this.sandboxEvaluationRequest.PreviewAxisInfos;
         }
      }

      /// <summary>
      /// This is a ref return: the caller gets the field itself, so a change made through it is
      /// seen by every later reader until Reset or the next Close.
      /// </summary>
      public ref EffectEvaluation LostEffectsEvaluation {
         get {
            return ref this.lostEffectsEvaluation;
         }
      }

      public ref LocalizedCostModifierLineCollection LostCostModifiersEvaluation {
         get {
            return ref this.lostCostModifiersEvaluation;
         }
      }

      public ref EffectEvaluation NewEffectsEvaluation {
         get {
            return ref this.newEffectsEvaluation;
         }
      }

      public ref LocalizedCostModifierLineCollection NewCostModifiersEvaluation {
         get {
            return ref this.newCostModifiersEvaluation;
         }
      }

      public void Start(int majorEmpireIndex, NarrativeEventChoice narrativeEventChoice) {
         base.Start();
         this.sandboxEvaluationRequest.MajorEmpireIndex = majorEmpireIndex;
         this.sandboxEvaluationRequest.NarrativeEventChoice = narrativeEventChoice;
         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      /// <summary>
      /// Each working output is cleared right after conversion, so the reused request starts its
      /// next evaluation empty; Start itself clears none of them.
      /// </summary>
      protected override void Close() {
         // Output - Lost effects.
         this.sandboxEvaluationRequest.LostEffectOutput.FillOutputEvaluation(ref this.lostEffectsEvaluation);
         this.sandboxEvaluationRequest.LostEffectOutput.Clear();
         this.sandboxEvaluationRequest.LostCostModifierOutput.FillOutput(ref this.lostCostModifiersEvaluation);
         this.sandboxEvaluationRequest.LostCostModifierOutput.Clear();

         // Output - New effects.
         this.sandboxEvaluationRequest.NewEffectOutput.FillOutputEvaluation(ref this.newEffectsEvaluation);
         this.sandboxEvaluationRequest.NewEffectOutput.Clear();
         this.sandboxEvaluationRequest.NewCostModifierOutput.FillOutput(ref this.newCostModifiersEvaluation);
         this.sandboxEvaluationRequest.NewCostModifierOutput.Clear();

         base.Close();
      }

      /// <summary>
      /// The cost modifier collections are emptied by zeroing their counts; their entries are not
      /// erased.
      /// </summary>
      protected override void Reset() {
         this.lostEffectsEvaluation.Reset();
         this.lostCostModifiersEvaluation.CostModifierCount = 0;

         this.newEffectsEvaluation.Reset();
         this.newCostModifiersEvaluation.CostModifierCount = 0;

         base.Reset();
      }

      private EffectEvaluation lostEffectsEvaluation;

      private LocalizedCostModifierLineCollection lostCostModifiersEvaluation;

      private EffectEvaluation newEffectsEvaluation;

      private LocalizedCostModifierLineCollection newCostModifiersEvaluation;

      private RequestNarrativeEventChoiceIdeologyEffects sandboxEvaluationRequest;
   }
}
