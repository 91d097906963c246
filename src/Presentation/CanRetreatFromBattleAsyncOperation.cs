/*
 * Asks the sandbox whether an empire may retreat from a battle. Start fills one reused request
 * object with the battle GUID and empire index and sends it, and the FailureFlags field of that
 * same object holds the answer.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class CanRetreatFromBattleAsyncOperation : RequestAsyncOperation
    {
        // Results:
        public RequestCanRetreatBattle CanRetreatFromBattleRequest;

        public CanRetreatFromBattleAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            this.CanRetreatFromBattleRequest = new RequestCanRetreatBattle();
        }

        public void Start(SimulationEntityGUID battleGuid, int empireIndex)
        {
            Start();

            this.CanRetreatFromBattleRequest.BattleGUID = battleGuid;
            this.CanRetreatFromBattleRequest.EmpireIndex = empireIndex;

            this.SendRequestToSandbox(this.CanRetreatFromBattleRequest);
        }

        protected override void Reset()
        {
            base.Reset();

            // Reset puts the reused request back to its empty values (zero GUID, empire index -1,
            // no failure flags) instead of allocating a new one.
            this.CanRetreatFromBattleRequest.BattleGUID = SimulationEntityGUID.Zero;
            this.CanRetreatFromBattleRequest.EmpireIndex = -1;
            this.CanRetreatFromBattleRequest.FailureFlags = BattleRetreatFailureFlags.None;
        }
    }
}
