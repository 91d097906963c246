// Stand-in for the game's interop type OrderActivateCivic.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderActivateCivic : Order
	{
		public int ChoiceIndex;

		public Cyrotor.StaticString CivicName;
	}
}
