// Stand-in for the game's interop type OrderConfirmChangeFaction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderConfirmChangeFaction : Order
	{
	}
}
