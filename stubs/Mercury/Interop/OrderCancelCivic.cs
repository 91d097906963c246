// Stand-in for the game's interop type OrderCancelCivic.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCancelCivic : Order
	{
		public Cyrotor.StaticString CivicName;
	}
}
