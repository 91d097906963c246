/*
 * Builds one district placement breakdown request, fills it and sends it to the sandbox. The
 * request object is created once and reused. Start sets the tile, the settlement and the extension
 * definition and then sends it. Reset puts back a -1 tile, a zero GUID and an empty definition. It
 * also clears the six gain collections and the failure flags, so results from the previous request
 * are not mixed into the next one.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
    public class DistrictPlacementBreakdownAsyncOperation : RequestAsyncOperation
    {
        #region Public Variables

        /// <summary>
        /// Start fills this one instance and Reset clears it, so the object is never replaced.
        /// </summary>
        public RequestDistrictPlacementBreakdown DistrictPlacementBreakdownRequest;

        #endregion

        #region Constructors

        public DistrictPlacementBreakdownAsyncOperation(System.Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            DistrictPlacementBreakdownRequest = new RequestDistrictPlacementBreakdown();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// All three inputs are written before the request is sent, and they stay set until Reset.
        /// </summary>
        public void Start(int tileIndex, SimulationEntityGUID settlementGUID, StaticString extensionDefinition)
        {
            base.Start();
            this.DistrictPlacementBreakdownRequest.TileIndex = tileIndex;
            this.DistrictPlacementBreakdownRequest.SettlementGUID = settlementGUID;
            DistrictPlacementBreakdownRequest.ExtensionDefinition = extensionDefinition;
            SendRequestToSandbox(this.DistrictPlacementBreakdownRequest);
        }

        #endregion

        #region Protected Methods

        protected override void Reset()
        {
            base.Reset();
            this.DistrictPlacementBreakdownRequest.TileIndex = -1;
            this.DistrictPlacementBreakdownRequest.SettlementGUID = SimulationEntityGUID.Zero;
            this.DistrictPlacementBreakdownRequest.ExtensionDefinition = StaticString.Empty;
            // The gain collections are emptied in place rather than reallocated, so the request
            // keeps its own collection objects.
            this.DistrictPlacementBreakdownRequest.EmpireGain.Clear();
            this.DistrictPlacementBreakdownRequest.SettlementGain.Clear();
            this.DistrictPlacementBreakdownRequest.DistrictGain.Clear();
            this.DistrictPlacementBreakdownRequest.ExploitationGain.Clear();
            this.DistrictPlacementBreakdownRequest.SynergieOnDistrictGain.Clear();
            this.DistrictPlacementBreakdownRequest.SynergieOnNeighbourGain.Clear();
            this.DistrictPlacementBreakdownRequest.FailureFlags = RequestDistrictPlacementBreakdown.RequestDistrictPlacementBreakdownFailureFlags.None;
        }

        #endregion
    }
}
