// Stand-in for the game's interop type TradeRoadStep.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TradeRoadStep
	{
		public Cyrotor.Mercury.Interop.TradeRoadStepType StepType;

		public int TerritoryIndex;

		public int TileIndex;

		public int TradeRoadIndex;
	}
}
