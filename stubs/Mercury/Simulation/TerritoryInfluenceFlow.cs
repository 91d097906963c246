// Stand-in for the game's simulation type TerritoryInfluenceFlow.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct TerritoryInfluenceFlow
	{
		public int BeliefIndex;

		public int FromTerritoryNodeIndex;

		public int MainPreviousFlowIndex;

		public int NextFlowIndex;

		public int ToTerritoryNodeIndex;

		public Cyrotor.FixedPoint Value;
	}
}
