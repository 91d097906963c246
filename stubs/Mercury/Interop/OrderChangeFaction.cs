// Stand-in for the game's interop type OrderChangeFaction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeFaction : Order
	{
		public Cyrotor.StaticString NextFactionName;
	}
}
