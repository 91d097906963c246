// Stand-in for the game's interop type TerritoryPollutionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TerritoryPollutionInfo
	{
		public int PollutionLevel;

		public Cyrotor.FixedPoint PollutionNet;

		public int TerritoryIndex;
	}
}
