/*
 * Builds and sends a pathfinding request for one entity to a destination, on top of the reusable
 * request-operation base. All Start overloads funnel into the four-argument Start. The shorter
 * ones fill in an invalid origin and, where options are missing, Parameters.Default. That Start
 * resets the base state, copies every option from Parameters into the shared Request object, and
 * only then hands it to the sandbox.
 */
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;


namespace Cyrotor.Mercury.Presentation
{
    public class AStarAsyncOperation : RequestAsyncOperation
    {
        /// <summary>
        /// Contains parameter for the construction of a path request
        /// </summary>
        public struct Parameters
        {
            public AbstractWorldArea Area;
            public PathfindingFlags AdditionalPathfindingFlags;
            public int MaxTurnToReach;
            public WorldPosition ForcedPenultimateStep;

            public bool AcceptFriendlyAtDestination;
            public bool AcceptHostileAtDestination;
            public bool OneStepBeforeDestinationMustBeStoppable;
            public bool LastTransitionShouldNotEmbarkOrDisembark;
            /// <summary>
            /// Default does not set this field, so it stays false there.
            /// </summary>
            public bool AcceptDirectTransition;
            public PathfindType RequestType;

            /// <summary>
            /// Turn limit is int.MaxValue. ForcedPenultimateStep uses WorldPosition.Invalid, the
            /// same value the shorter Start overloads pass as an absent origin.
            /// </summary>
            public static Parameters Default = new Parameters {
                Area = null,
                AdditionalPathfindingFlags = PathfindingFlags.None,
                MaxTurnToReach = int.MaxValue,
                AcceptFriendlyAtDestination = false,
                AcceptHostileAtDestination = false,
                OneStepBeforeDestinationMustBeStoppable = false,
                LastTransitionShouldNotEmbarkOrDisembark = false,
                ForcedPenultimateStep = WorldPosition.Invalid,
                RequestType = PathfindType.Standard
            };
        }


        /// <summary>
        /// Reused across starts of the same instance; Start overwrites each field it lists before
        /// every send, so a pooled instance carries none of those values over from its previous
        /// path.
        /// </summary>
        public RequestPathfindAsync Request;

        public AStarAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction)
        {
        }

        public void Start(SimulationEntityGUID armyGuid, WorldPosition destination)
        {
            // No origin given: WorldPosition.Invalid goes into CustomOrigin, together with the
            // default options.
            Start(armyGuid, WorldPosition.Invalid, destination, ref Parameters.Default);
        }

        public void Start(SimulationEntityGUID armyGuid, WorldPosition destination, ref Parameters parameters)
        {
            Start(armyGuid, WorldPosition.Invalid, destination, ref parameters);
        }

        public void Start(SimulationEntityGUID armyGuid, WorldPosition from, WorldPosition destination, ref Parameters parameters)
        {
            // Base reset comes first, then the request is filled, then sent; the send has to stay
            // last or the sandbox would receive values from the previous request.
            this.Start();
            this.Request.EntityGUID = armyGuid;
            this.Request.Area = parameters.Area;
            this.Request.CustomOrigin = from;
            this.Request.AdditionalPathfindingFlags = parameters.AdditionalPathfindingFlags;
            this.Request.MaximumNumberOfTurns = parameters.MaxTurnToReach;
            this.Request.Destination = destination;
            this.Request.ForcedPenultimateStep = parameters.ForcedPenultimateStep;
            this.Request.AcceptFriendlyAtDestination = parameters.AcceptFriendlyAtDestination;
            this.Request.AcceptHostileAtDestination = parameters.AcceptHostileAtDestination;
            this.Request.OneStepBeforeDestinationMustBeStoppable = parameters.OneStepBeforeDestinationMustBeStoppable;
            this.Request.LastTransitionShouldNotEmbarkOrDisembark = parameters.LastTransitionShouldNotEmbarkOrDisembark;
            this.Request.AcceptDirectTransition = parameters.AcceptDirectTransition;
            this.Request.RequestType = parameters.RequestType;

            this.SendRequestToSandbox(this.Request);
        }
    }
}
