// Stand-in for the game's interop type NaturalWonderInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NaturalWonderInfo : IInfoWithSimulationEntityGUID
	{
		public int CenterTileIndex;

		public int FirstDiscovererIndex;

		public int IsDiscoveredBits;

		public Cyrotor.StaticString NaturalWonderDefinitionName;

		public int OwnerIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public Cyrotor.Mercury.WorldPosition[] WorldPositions;
	}
}
