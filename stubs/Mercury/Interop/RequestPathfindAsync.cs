// Stand-in for the game's interop type RequestPathfindAsync.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestPathfindAsync : Request
	{
		public bool AcceptDirectTransition;

		public bool AcceptFriendlyAtDestination;

		public bool AcceptHostileAtDestination;

		public Cyrotor.Mercury.Data.World.PathfindingFlags AdditionalPathfindingFlags;

		public Cyrotor.Mercury.Data.World.AbstractWorldArea Area;

		public Cyrotor.Mercury.WorldPosition CustomOrigin;

		public Cyrotor.Mercury.WorldPosition Destination;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public Cyrotor.Mercury.WorldPosition ForcedPenultimateStep;

		public bool LastTransitionShouldNotEmbarkOrDisembark;

		public int MaximumNumberOfTurns;

		public bool OneStepBeforeDestinationMustBeStoppable;

		public Cyrotor.Mercury.Simulation.PathfindType RequestType;
	}
}
