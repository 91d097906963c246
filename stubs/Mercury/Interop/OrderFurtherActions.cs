// Stand-in for the game's interop type OrderFurtherActions.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderFurtherActions : Order
	{
	}
}
