/*
 * Hands out pathfinding, reachable-tile and army-action operations from three pools, and registers
 * itself as the presentation's pathfinding singleton while running. Each Get method dequeues a
 * free operation of its kind. When that queue is empty, it constructs one wired to that kind's
 * dismissal callback. It then starts the operation with the caller's arguments and returns it.
 * When an operation is dismissed, its callback pushes it back onto its queue, so a later call
 * reuses it.
 */
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System.Collections;
using System.Collections.Generic;


namespace Cyrotor.Mercury.Presentation
{
    public class PresentationPathfindingController : PresentationController
    {
        /// <summary>
        /// Shutdown the PresentationPathfindingController
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            // Clears the singleton first, the reverse of DoStart, which sets it between the
            // starting and started notifications.
            Presentation.PresentationPathfindingController = null;
            this.OnPresentationControllerShutdown();

            yield break;
        }

        /// <summary>
        /// Starts the PresentationPathfindingController
        /// </summary>
        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();

            // Ensure singleton has been assigned.
            Presentation.PresentationPathfindingController = this;
            this.OnPresentationControllerStarted();

            yield break;
        }

        /// <summary>
        /// numberOfTurn becomes the request's maximum number of turns; the short Start overload
        /// also resets area and extra flags.
        /// </summary>
        public ReachableTileAsyncOperation GetReachableTilesFor(SimulationEntityGUID entityGuid, int numberOfTurn)
        {
            ReachableTileAsyncOperation result;

            // Reuse before allocating: a new operation is created only when no dismissed one is
            // waiting.
            if (freeReachableTiles.Count > 0)
            {
                result = freeReachableTiles.Dequeue();
            }
            else
            {
                result = new ReachableTileAsyncOperation(ReachableTileAsyncOperation_Dismissed);
            }

            result.Start(entityGuid, numberOfTurn);
            return result;
        }

        /// <summary>
        /// Filled only by ReachableTileAsyncOperation_Dismissed; being a FIFO queue, the
        /// earliest-dismissed operation is reused first.
        /// </summary>
        private Queue<ReachableTileAsyncOperation> freeReachableTiles = new Queue<ReachableTileAsyncOperation>();

        /// <summary>
        /// Same pool pattern for army-action queries; penultimateTileIndex defaults to -1 when
        /// omitted and is passed through unchanged.
        /// </summary>
        public ArmyActionAtAsyncOperation GetArmyActionAt(SimulationEntityGUID armyGUID, SimulationEntityGUID[] selectedUnits, int selectedUnitCount, int targetTileIndex, PathArmyAction forcedPathArmyAction, int penultimateTileIndex = -1)
        {
            ArmyActionAtAsyncOperation result;

            if (freeArmyActionAtOperations.Count > 0)
            {
                result = freeArmyActionAtOperations.Dequeue();
            }
            else
            {
                result = new ArmyActionAtAsyncOperation(ArmyActionAt_Dismissed);
            }

            result.Start(armyGUID, selectedUnits, selectedUnitCount, targetTileIndex, forcedPathArmyAction, penultimateTileIndex);
            return result;
        }
        /// <summary>
        /// Path with no origin and Parameters.Default options; shares freePathfindOperations with
        /// the two overloads below.
        /// </summary>
        public AStarAsyncOperation GetPathFor(SimulationEntityGUID entityGuid, WorldPosition destination)
        {
            AStarAsyncOperation result;

            if (freePathfindOperations.Count > 0)
            {
                result = freePathfindOperations.Dequeue();
            }
            else
            {
                result = new AStarAsyncOperation(AStarAsyncOperation_Dismissed);
            }

            result.Start(entityGuid, destination);
            return result;
        }

        /// <summary>
        /// Same as above but with caller options, which are only read through the ref here.
        /// </summary>
        public AStarAsyncOperation GetPathFor(SimulationEntityGUID entityGuid, WorldPosition destination, ref AStarAsyncOperation.Parameters parameters)
        {
            AStarAsyncOperation result;

            if (freePathfindOperations.Count > 0)
            {
                result = freePathfindOperations.Dequeue();
            }
            else
            {
                result = new AStarAsyncOperation(AStarAsyncOperation_Dismissed);
            }

            result.Start(entityGuid, destination, ref parameters);
            return result;
        }

        /// <summary>
        /// Also takes an explicit origin, which becomes the request's CustomOrigin.
        /// </summary>
        public AStarAsyncOperation GetPathFor(SimulationEntityGUID entityGuid, WorldPosition from, WorldPosition destination, ref AStarAsyncOperation.Parameters parameters)
        {
            AStarAsyncOperation result;

            if (freePathfindOperations.Count > 0)
            {
                result = freePathfindOperations.Dequeue();
            }
            else
            {
                result = new AStarAsyncOperation(AStarAsyncOperation_Dismissed);
            }

            result.Start(entityGuid, from, destination, ref parameters);
            return result;
        }

        /// <summary>
        /// Registered only on operations constructed in GetReachableTilesFor; re-queues the
        /// dismissed operation so the next call restarts it instead of allocating.
        /// </summary>
        private void ReachableTileAsyncOperation_Dismissed(RequestAsyncOperation dismissedOperation)
        {
            ReachableTileAsyncOperation operation = dismissedOperation as ReachableTileAsyncOperation;
            freeReachableTiles.Enqueue(operation);
        }

        /// <summary>
        /// Free path operations, shared by all three GetPathFor overloads and refilled by
        /// AStarAsyncOperation_Dismissed.
        /// </summary>
        private Queue<AStarAsyncOperation> freePathfindOperations = new Queue<AStarAsyncOperation>();
        private Queue<ArmyActionAtAsyncOperation> freeArmyActionAtOperations = new Queue<ArmyActionAtAsyncOperation>();

        /// <summary>
        /// Callback given to each AStarAsyncOperation constructed here; returns the operation to
        /// freePathfindOperations.
        /// </summary>
        private void AStarAsyncOperation_Dismissed(RequestAsyncOperation dismissedOperation)
        {
            AStarAsyncOperation operation = dismissedOperation as AStarAsyncOperation;
            freePathfindOperations.Enqueue(operation);
        }

        /// <summary>
        /// Callback for army-action operations; returns them to freeArmyActionAtOperations for
        /// GetArmyActionAt.
        /// </summary>
        private void ArmyActionAt_Dismissed(RequestAsyncOperation dismissedOperation)
        {
            ArmyActionAtAsyncOperation operation = dismissedOperation as ArmyActionAtAsyncOperation;
            freeArmyActionAtOperations.Enqueue(operation);
        }
    }
}
