/*
 * Runs a battle preview through the base request operation, reusing a single request object. Each
 * Start call restarts the operation, clears and refills the request with attacker, defender, their
 * positions and an optional battle id, then sends it to the sandbox.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class BattlePreviewRequestAsyncOperation : RequestAsyncOperation
    {
        /// <summary>
        /// Created once in the constructor and reused on every Start, so Request always returns
        /// this same instance.
        /// </summary>
        private RequestBattlePreview battlePreviewRequest;

        public BattlePreviewRequestAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            battlePreviewRequest = new RequestBattlePreview();
        }

        public RequestBattlePreview Request
        {
            get
            {
                return battlePreviewRequest;
            }
        }

        public void Start(SimulationEntityGUID attackerGUID, SimulationEntityGUID defenderGUID, WorldPosition attackerPosition, WorldPosition defenderPosition, SimulationEntityGUID battleGUID = default(SimulationEntityGUID))
        {
            Start();
            // Clearing drops values left by an earlier Start, because the request object is
            // reused.
            battlePreviewRequest.Clear();
            battlePreviewRequest.AttackerGUID = attackerGUID;
            battlePreviewRequest.DefenderGUID = defenderGUID;
            battlePreviewRequest.AttackerPosition = attackerPosition;
            battlePreviewRequest.DefenderPosition = defenderPosition;
            // When no battle id is passed, this stays the default GUID.
            battlePreviewRequest.BattleGUID = battleGUID;
            SendRequestToSandbox(battlePreviewRequest);
        }
    }
}
