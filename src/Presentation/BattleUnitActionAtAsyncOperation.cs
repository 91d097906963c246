/*
 * Sends a unit's action-at-tile request to the sandbox through a reusable async operation. The
 * constructor allocates one request object, and every Start reuses it. Start runs the base Start,
 * copies the battle, unit, target tile, forced flags and penultimate tile into that object, then
 * sends it. Reset clears the path, obstruction and flag fields of the same object between uses.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class BattleUnitActionAtAsyncOperation : RequestAsyncOperation
    {
        public RequestBattleUnitActionAt BattleUnitActionAtRequest;

        public BattleUnitActionAtAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            BattleUnitActionAtRequest = new RequestBattleUnitActionAt();
        }

        public void Start(PresentationBattleUnit battleUnit, int targetTileIndex, BattleUnitActionFlags forcedBattleUnitActionFlags, int penultimateTileIndex)
        {
            Start();
            BattleUnitActionAtRequest.BattleGUID = battleUnit.PresentationBattle.BattleGuid;
            BattleUnitActionAtRequest.EntityGUID = (SimulationEntityGUID)battleUnit.SimulationEntityGuid;
            BattleUnitActionAtRequest.TargetTileIndex = targetTileIndex;
            BattleUnitActionAtRequest.ForcedActionFlagsAtPosition = forcedBattleUnitActionFlags;
            BattleUnitActionAtRequest.PenultimateTileIndex = penultimateTileIndex;
            SendRequestToSandbox(BattleUnitActionAtRequest);
        }

        protected override void Reset()
        {
            base.Reset();
            // Only these fields are cleared; the battle, target tile, forced flags and penultimate
            // tile survive a reset and are overwritten by the next Start.
            BattleUnitActionAtRequest.EntityGUID = SimulationEntityGUID.Zero;
            BattleUnitActionAtRequest.PathToTarget.Clear();
            BattleUnitActionAtRequest.TargetSwapPath.Clear();
            BattleUnitActionAtRequest.LineOfSightObstructionTileIndex = -1;
            BattleUnitActionAtRequest.ActionFlagsAtPosition = BattleUnitActionFlags.None;
            BattleUnitActionAtRequest.ActionFailureFlags = BattleAttackFailureFlags.None;
        }
    }
}
