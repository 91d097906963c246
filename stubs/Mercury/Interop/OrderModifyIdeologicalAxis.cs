// Stand-in for the game's interop type OrderModifyIdeologicalAxis.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderModifyIdeologicalAxis : Order
	{
		public int Delta;

		public Cyrotor.StaticString IdeologicalAxisName;
	}
}
