/*
 * Sends a reachable-tiles request for one entity within a turn limit, reusing one request object
 * for the lifetime of the operation. Both Start overloads reset the base state, clear the previous
 * results, fill the request and send it; the short one also sets area and flags to none.
 */
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
    public class ReachableTileAsyncOperation : RequestAsyncOperation
    {
        public RequestReachableTiles Request;

        public ReachableTileAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
            // Allocated once; pooled restarts reuse it instead of creating a new request.
            Request = new RequestReachableTiles();
        }

        public void Start(SimulationEntityGUID armyGuid, int numberOfTurn)
        {
            this.Start();
            // Clearing first keeps tiles from an earlier start of a pooled instance out of the new
            // results.
            this.Request.ReachableTileResults.Clear();
            this.Request.EntityGUID = armyGuid;
            this.Request.MaximumNumberOfTurns = numberOfTurn;
            // Area and flags are reset explicitly because a pooled instance may last have run the
            // overload that sets them.
            this.Request.Area = null;
            this.Request.AdditionalPathfindingFlags = PathfindingFlags.None;
            this.SendRequestToSandbox(this.Request);
        }
        
        public void Start(SimulationEntityGUID armyGuid, int numberOfTurn, AbstractWorldArea area, PathfindingFlags additionalFlags)
        {
            this.Start();
            this.Request.ReachableTileResults.Clear();
            this.Request.Area = area;
            this.Request.EntityGUID = armyGuid;
            this.Request.MaximumNumberOfTurns = numberOfTurn;
            this.Request.AdditionalPathfindingFlags = additionalFlags;

            this.SendRequestToSandbox(this.Request);
        }
    }

}
