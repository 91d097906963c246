// Stand-in for the game's simulation type TerritoryNode.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct TerritoryNode
	{
		public Cyrotor.Mercury.WorldPosition Center;

		public int TerritoryIndex;
	}
}
