// Stand-in for the game's interop type OnGoingDemandCollection.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OnGoingDemandCollection
	{
		public int[] DemandIndexes;

		public int DemandIndexesCount;
	}
}
