/*
 * Builds a localized cost modifier line collection from a single cost modifier definition without
 * sending anything to the sandbox. Start fills the working buffer and then closes at once.
 */
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class CostModifierAsyncOperation : RequestAsyncOperation {
      public CostModifierAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

      public LocalizedCostModifierLineCollection LocalizedCostModifierLineCollection {
         get {
            return this.localizedCostModifierLineCollection;
         }
      }

      /// <summary>
      /// Start completes synchronously by calling Close itself, so
      /// LocalizedCostModifierLineCollection is filled by the time Start returns. The buffer is
      /// cleared first so that only this one definition is converted.
      /// </summary>
      public void Start(CostModifierDefinition costModifierDefinition) {
         base.Start();
         this.workingCostModifierEvaluation.Clear();
         this.workingCostModifierEvaluation.Add(costModifierDefinition);
         this.Close();
      }

      /// <summary>
      /// Only the working buffer is emptied here; the exposed collection keeps its last converted
      /// values.
      /// </summary>
      protected override void Reset() {
         this.workingCostModifierEvaluation.Clear();
         base.Reset();
      }

      protected override void Close() {
         base.Close();
         this.workingCostModifierEvaluation.FillOutput(ref this.localizedCostModifierLineCollection);
      }

      private WorkingCostModifiersEvaluation workingCostModifierEvaluation = new WorkingCostModifiersEvaluation();

      private LocalizedCostModifierLineCollection localizedCostModifierLineCollection;
   }
}
