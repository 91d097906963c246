// Stand-in for the game's interop type AstarStep.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AstarStep
	{
		public int TileFlags;

		public int TileIndex;

		public int Transition;

		public float TransitionCost;

		public int Turn;
	}
}
