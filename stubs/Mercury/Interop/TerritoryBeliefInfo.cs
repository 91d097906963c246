// Stand-in for the game's interop type TerritoryBeliefInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TerritoryBeliefInfo
	{
		public int ContestantBeliefIndex;

		public int InfluencerBeliefIndex;

		public int NumberOfTurnBeforeConversion;

		public int NumberOfTurnForConversion;

		public int OwnerBeliefIndex;
	}
}
