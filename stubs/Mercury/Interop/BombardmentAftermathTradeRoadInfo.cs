// Stand-in for the game's interop type BombardmentAftermathTradeRoadInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathTradeRoadInfo
	{
		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
