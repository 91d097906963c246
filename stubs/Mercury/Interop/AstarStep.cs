// Stand-in for the game's interop type AstarStep.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AstarStep
	{
		public Cyrotor.Mercury.Interop.TileFlags TileFlags;

		public int TileIndex;

		public Cyrotor.Mercury.Simulation.TransitionFlags Transition;

		public float TransitionCost;

		public int Turn;
	}
}
