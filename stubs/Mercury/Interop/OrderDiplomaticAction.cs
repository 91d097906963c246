// Stand-in for the game's interop type OrderDiplomaticAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDiplomaticAction : Order
	{
		public Cyrotor.Mercury.Data.Simulation.DiplomaticAction DiplomaticAction;

		public int OtherEmpireIndex;
	}
}
