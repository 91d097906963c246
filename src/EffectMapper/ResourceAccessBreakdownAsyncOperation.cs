/*
 * Requests the access breakdown of one resource type between an empire and another empire. The
 * request is created on the first Start and cleared before each use and on Reset. Its output is
 * returned by ref, so callers read it in place on the request.
 */
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class ResourceAccessBreakdownAsyncOperation : RequestAsyncOperation {
      public ResourceAccessBreakdownAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

      /// <summary>
      /// This needs Start to have run once, since breakdownRequest is only created there.
      /// </summary>
      public ref ResourceAccessBreakdownEvaluation ResourceAccessBreakdownEvaluation {
         get {
            return ref this.breakdownRequest.Output;
         }
      }

      public void Start(int empireIndex, ResourceType resourceType, int otherEmpireIndex) {
         base.Start();
         if (this.breakdownRequest == null) {
            this.breakdownRequest = new RequestResourceAccessBreakdown();
         }
         // The request is cleared before the new indices are set, so an earlier breakdown does not
         // remain in the reused output.
         this.breakdownRequest.Clear();

         this.breakdownRequest.EmpireIndex = empireIndex;
         this.breakdownRequest.ResourceType = resourceType;
         this.breakdownRequest.OtherEmpireIndex = otherEmpireIndex;
         base.SendRequestToSandbox(this.breakdownRequest);
      }

      protected override void Reset() {
         // The null-conditional call lets Reset run even when Start never created the request.
         this.breakdownRequest?.Clear();
         base.Reset();
      }

      private RequestResourceAccessBreakdown breakdownRequest;
   }
}
