/*
 * Async operation that sends a cultural osmosis sale item request to the sandbox. Start copies the
 * two empire indexes, the settlement GUID, the event type, the item name and the civic choice name
 * from the event info into one request object, then starts the operation and sends the request.
 */
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.UI
{
    public class CulturalOsmosisSaleItemAsyncOperation : RequestAsyncOperation
    {
        #region Properties

        public RequestCulturalOsmosisSaleItem CulturalOsmosisSaleItemRequest;

        #endregion

        #region Methods

        public CulturalOsmosisSaleItemAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
            : base(dismissedAction)
        { }

        public void Start(ref CulturalOsmosisEventInfo culturalOsmosisEventInfo)
        {
            // The request is created on first use and then reused, so each call overwrites all six
            // copied fields on the same object.
            if (CulturalOsmosisSaleItemRequest == null)
            {
                this.CulturalOsmosisSaleItemRequest = new RequestCulturalOsmosisSaleItem();
            }

            this.CulturalOsmosisSaleItemRequest.ReceivingEmpireIndex = culturalOsmosisEventInfo.ReceivingEmpireIndex;
            this.CulturalOsmosisSaleItemRequest.ProposingEmpireIndex = culturalOsmosisEventInfo.ProposingEmpireIndex;
            this.CulturalOsmosisSaleItemRequest.SettlementGuid = culturalOsmosisEventInfo.SettlementSimulationEntityGUID;
            this.CulturalOsmosisSaleItemRequest.EventType = culturalOsmosisEventInfo.EventType;
            this.CulturalOsmosisSaleItemRequest.ItemName = culturalOsmosisEventInfo.ItemName;
            this.CulturalOsmosisSaleItemRequest.ChoiceName = culturalOsmosisEventInfo.CivicChoiceName;

            // The base operation is started before the request is sent.
            this.Start();
            this.SendRequestToSandbox(CulturalOsmosisSaleItemRequest);
        }
        #endregion
    }
}
