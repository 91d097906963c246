using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Represents a pending asynchronous operation requesting the GUI backend settlement outputs preview.
    /// </summary>
    public class SettlementOutputsPreviewAsyncOperation : RequestAsyncOperation
    {
        /// <summary>
        /// The request to get settlement output preview.
        /// </summary>
        public RequestSettlementOutputsPreview SettlementOutputsPreviewRequest;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dismissedAction">The action to execute when the operation has dismissed.</param>
        public SettlementOutputsPreviewAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

        /// <summary>
        /// Process asynchronously.
        /// </summary>
        /// <param name="settlementGuid">The settlement guid.</param>
        /// <param name="originWorkplace">The origin worplace to test.</param>
        /// <param name="destinationWorkplace">The destination workplace to test.</param>
        /// <param name="movedPopulationCount">The number of pop to move.</param>
        public void Start(SimulationEntityGUID settlementGuid, WorkplaceTypes originWorkplace, WorkplaceTypes destinationWorkplace, uint movedPopulationCount)
        {
            // Base Start is called before the request is filled in and sent.
            Start();
            // The request object is reused across calls and its fields are overwritten each time.
            if(SettlementOutputsPreviewRequest == null)
            {
                SettlementOutputsPreviewRequest = new RequestSettlementOutputsPreview();
            }
            SettlementOutputsPreviewRequest.SettlementGuid = settlementGuid;
            SettlementOutputsPreviewRequest.OriginWorkplace = originWorkplace;
            SettlementOutputsPreviewRequest.DestinationWorkplace = destinationWorkplace;
            SettlementOutputsPreviewRequest.MovedPopulationsCount = movedPopulationCount;
            // Sent asynchronously; the result arrives through the base operation, not from this
            // call.
            SendRequestToSandbox(SettlementOutputsPreviewRequest);
        }
    }
}
