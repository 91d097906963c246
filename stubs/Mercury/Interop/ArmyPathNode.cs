// Stand-in for the game's interop type ArmyPathNode.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ArmyPathNode
	{
		public Cyrotor.Mercury.Interop.ActionGUID ActionGUID;

		public Cyrotor.Mercury.Interop.ArmyPathNodeStatus ArmyPathNodeStatus;

		public Cyrotor.Mercury.Simulation.DestinationFlags LastComputedDestinationFlags;

		public Cyrotor.Mercury.Simulation.TransitionFlags LastComputedTransition;

		public int NextPathNodeIndex;

		public Cyrotor.FixedPoint PathfindResultTransitionCost;

		public int PreviousPathNodeIndex;

		public int TileIndex;

		public int TurnToReach;
	}
}
