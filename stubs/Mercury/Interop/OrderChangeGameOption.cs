// Stand-in for the game's interop type OrderChangeGameOption.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeGameOption : Order
	{
		public OrderChangeGameOption()
		{
		}

		public OrderChangeGameOption(Cyrotor.StaticString arg0, string arg1)
		{
		}
	}
}
