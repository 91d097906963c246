/*
 * Requests the details of one narrative event from the sandbox as an asynchronous operation. Start
 * marks the operation started, then sends a request carrying the event GUID.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using System;

namespace Cyrotor.Mercury.UI
{
    public class NarrativeEventDetailsAsyncOperation : RequestAsyncOperation
    {
        public RequestNarrativeEventDetails NarrativeEventDetailsRequest;

        public NarrativeEventDetailsAsyncOperation(Action<RequestAsyncOperation> dismissedAction) :
            base(dismissedAction)
        { }

        public void Start(ulong narrativeEventGUID)
        {
            this.Start();
            // The request object is created once and reused on every later Start, with only its
            // GUID replaced.
            if (NarrativeEventDetailsRequest == null)
            {
                NarrativeEventDetailsRequest = new RequestNarrativeEventDetails();
            }
            NarrativeEventDetailsRequest.NarrativeEventGUID = narrativeEventGUID;
            this.SendRequestToSandbox(this.NarrativeEventDetailsRequest);
        }
    }
}
