/*
 * Asks the sandbox to evaluate a battle world position and exposes the result in two forms. On
 * close, the terrain, river, health, fortification and district results are copied into public
 * fields, and EffectEvaluation is filled from the property breakdown. One request object is
 * created in the constructor and reused by every Start call, which resets its inputs and outputs
 * before sending. Results become visible only in Close, and the public fields keep the last closed
 * values until the next Close overwrites them.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class BattleWorldPositionAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation {
      public BattleWorldPositionAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) {
         this.sandboxEvaluationRequest = new RequestBattleWorldPositionEvaluation();
      }

      public EffectEvaluation EffectEvaluation {
         get {
            return this.effectEvaluation;
         }
      }

      public void Start(WorldPosition worldPosition) {
         base.Start();
         // Outputs are emptied and the inputs are set back to their defaults, so nothing from an
         // earlier position carries into this evaluation on the reused request.
         this.sandboxEvaluationRequest.Output.Clear();
         this.sandboxEvaluationRequest.PropertyBreakdownOutput.Clear();
         this.sandboxEvaluationRequest.TerrainTypeDefinitionName = StaticString.Empty;
         this.sandboxEvaluationRequest.IsRiver = false;
         this.sandboxEvaluationRequest.IsFortified = false;
         this.sandboxEvaluationRequest.FortificationHealthRatio = FixedPoint.Zero;
         this.sandboxEvaluationRequest.TargetPosition = worldPosition;
         base.SendRequestToSandbox(this.sandboxEvaluationRequest);
      }

      protected override void Close() {
         this.TerrainTypeDefinitionName = this.sandboxEvaluationRequest.TerrainTypeDefinitionName;
         this.IsRiver = this.sandboxEvaluationRequest.IsRiver;
         this.HasHealthRatio = this.sandboxEvaluationRequest.HasHealthRatio;
         this.EntityHealthRatio = this.sandboxEvaluationRequest.EntityHealthRatio;
         this.EntityHealthRegen = this.sandboxEvaluationRequest.EntityHealthRegen;
         this.IsFortified = this.sandboxEvaluationRequest.IsFortified;
         this.FortificationHealthRatio = this.sandboxEvaluationRequest.FortificationHealthRatio;
         this.FortificationHealthRegen = this.sandboxEvaluationRequest.FortificationHealthRegen;
         this.DistrictStatus = this.sandboxEvaluationRequest.DistrictStatus;
         // The breakdown is converted into effectEvaluation by reference, so the EffectEvaluation
         // property returns the filled value once the close has run.
         this.sandboxEvaluationRequest.PropertyBreakdownOutput.FillOutput(ref this.effectEvaluation);
         base.Close();
      }

      public StaticString TerrainTypeDefinitionName;

      public bool IsRiver;

      public bool HasHealthRatio;

      public FixedPoint EntityHealthRatio;

      public FixedPoint EntityHealthRegen;

      public bool IsFortified;

      public FixedPoint FortificationHealthRatio;

      public FixedPoint FortificationHealthRegen;

      public DistrictStatus DistrictStatus;

      private EffectEvaluation effectEvaluation;

      private RequestBattleWorldPositionEvaluation sandboxEvaluationRequest;
   }
}
