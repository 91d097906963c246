/*
 * Sends a battle action preview request for a unit heading to a destination, reusing one request
 * object per operation. Start fills in the battle and unit GUIDs, the destination, the forced
 * penultimate step and the preview type flags, then sends the request. Reset empties the object
 * through its own Clear.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class BattleUnitActionForecastAsyncOperation : RequestAsyncOperation
    {
        public RequestBattleActionPreview ForecastRequest;

        public BattleUnitActionForecastAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            ForecastRequest = new RequestBattleActionPreview();
        }

        public void Start(PresentationBattleUnit battleUnit, WorldPosition destination, int penultimateStepIndex, RequestBattleActionPreview.TypeFlag flags)
        {
            // The base Start runs before the request is filled, so the fields are written after
            // whatever that call does to the operation.
            Start();
            ForecastRequest.BattleGUID = (ulong)battleUnit.PresentationBattle.BattleGuid;
            ForecastRequest.BattleUnitGUID = (SimulationEntityGUID)battleUnit.SimulationEntityGuid;
            ForecastRequest.Destination = destination;
            ForecastRequest.ForcedPenultimateStepIndex = penultimateStepIndex;
            ForecastRequest.Type = flags;
            SendRequestToSandbox(ForecastRequest);
        }

        protected override void Reset()
        {
            base.Reset();
            ForecastRequest.Clear();
        }
    }
}
