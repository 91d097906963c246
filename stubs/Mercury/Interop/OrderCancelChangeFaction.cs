// Stand-in for the game's interop type OrderCancelChangeFaction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCancelChangeFaction : Order
	{
	}
}
