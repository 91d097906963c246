// Stand-in for the game's simulation type TerritoryNode.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct TerritoryNode
	{
		public object Center;

		public int TerritoryIndex;
	}
}
