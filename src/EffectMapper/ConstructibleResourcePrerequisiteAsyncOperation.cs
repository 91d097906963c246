/*
 * Asks the sandbox for the resource prerequisites of a constructible definition for one major
 * empire, creating the request on the first Start and reusing it afterwards. Results are read
 * straight from the request through ResourcePrerequisiteRequest, which is null until Start has run
 * once.
 */
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class ConstructibleResourcePrerequisiteAsyncOperation : RequestAsyncOperation {
      public ConstructibleResourcePrerequisiteAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

      public RequestConstructibleResourcePrerequisites ResourcePrerequisiteRequest {
         get {
            return this.resourcePrerequisiteRequest;
         }
      }

      public void Start(ConstructibleDefinition constructibleDefinition, int empireIndex) {
         base.Start();
         if (this.resourcePrerequisiteRequest == null) {
            this.resourcePrerequisiteRequest = new RequestConstructibleResourcePrerequisites();
         }

         // Only the two inputs are overwritten here; nothing on the reused request's output is
         // cleared.
         this.resourcePrerequisiteRequest.ConstructibleDefinition = constructibleDefinition;
         this.resourcePrerequisiteRequest.MajorEmpireIndex = empireIndex;
         base.SendRequestToSandbox(this.resourcePrerequisiteRequest);
      }

      private RequestConstructibleResourcePrerequisites resourcePrerequisiteRequest;
   }
}
