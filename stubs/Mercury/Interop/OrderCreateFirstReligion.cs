// Stand-in for the game's interop type OrderCreateFirstReligion.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCreateFirstReligion : Order
	{
		public Cyrotor.StaticString TenetName;
	}
}
