// Stand-in for the game's interop type OrderChangeReligion.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeReligion : Order
	{
		public int ReligionIndex;
	}
}
