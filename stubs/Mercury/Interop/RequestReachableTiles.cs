// Stand-in for the game's interop type RequestReachableTiles.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestReachableTiles : Request
	{
		public Cyrotor.Mercury.Data.World.PathfindingFlags AdditionalPathfindingFlags;

		public Cyrotor.Mercury.Data.World.AbstractWorldArea Area;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public int MaximumNumberOfTurns;

		public Cyrotor.Mercury.Simulation.ReachableResults ReachableTileResults;
	}
}
