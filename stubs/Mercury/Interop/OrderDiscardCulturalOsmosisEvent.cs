// Stand-in for the game's interop type OrderDiscardCulturalOsmosisEvent.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDiscardCulturalOsmosisEvent : Order
	{
		public int CulturalOsmosisEventIndex;
	}
}
