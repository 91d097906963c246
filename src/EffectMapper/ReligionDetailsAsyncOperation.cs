/*
 * Requests details for one religion, creating the public request on the first Start and reusing it
 * afterwards. Results are read from ReligionDetailsRequest.
 */
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
   public class ReligionDetailsAsyncOperation : RequestAsyncOperation {
       public RequestReligionDetails ReligionDetailsRequest;

      public ReligionDetailsAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

      /// <summary>
      /// The request is created and its input set before base.Start runs; the request is sent only
      /// after base.Start.
      /// </summary>
      public void Start(int religionIndex) {
         if (this.ReligionDetailsRequest == null) {
            this.ReligionDetailsRequest = new RequestReligionDetails();
         }
         this.ReligionDetailsRequest.ReligionIndex = religionIndex;

         base.Start();

         base.SendRequestToSandbox(this.ReligionDetailsRequest);
      }
   }
}
