// Stand-in for the game's interop type OrderPurchaseCulturalOsmosisEvent.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderPurchaseCulturalOsmosisEvent : Order
	{
		public int CulturalOsmosisEventIndex;
	}
}
