// Stand-in for the game's interop type OrderDiplomaticAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDiplomaticAction : Order
	{
		public object DiplomaticAction;

		public int OtherEmpireIndex;

	}
}
