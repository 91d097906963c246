/*
 * Asks the sandbox which targets around a unit's tile it can engage, through one reusable request
 * object. Unlike the other unit operations here, the battle GUID comes from the caller rather than
 * from the unit's battle.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class BattleUnitAvailableTargetsAroundAsyncOperation : RequestAsyncOperation
    {
        public RequestBattleUnitAvailableTargetsAround AvailableTargetsAroundRequest;

        public BattleUnitAvailableTargetsAroundAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            AvailableTargetsAroundRequest = new RequestBattleUnitAvailableTargetsAround();
        }

        public void Start(SimulationEntityGUID battleGuid, PresentationBattleUnit battleUnit, int unitTileIndex)
        {
            Start();
            AvailableTargetsAroundRequest.BattleGUID = battleGuid;
            AvailableTargetsAroundRequest.BattleUnitGUID = (SimulationEntityGUID)battleUnit.SimulationEntityGuid;
            AvailableTargetsAroundRequest.BattleUnitTileIndex = unitTileIndex;
            // The qualification is fixed, so every call asks for targets the unit can either
            // attack or counter-attack.
            AvailableTargetsAroundRequest.TargetQualification = TargetQualification.CanAttack | TargetQualification.CanCounterAttack;
            SendRequestToSandbox(AvailableTargetsAroundRequest);
        }

        protected override void Reset()
        {
            base.Reset();
            // Reset clears the unit and the result count; the battle GUID and tile index are left
            // for the next Start to overwrite.
            AvailableTargetsAroundRequest.BattleUnitGUID = SimulationEntityGUID.Zero;
            AvailableTargetsAroundRequest.AvailableTargetCount = 0;
        }
    }
}
