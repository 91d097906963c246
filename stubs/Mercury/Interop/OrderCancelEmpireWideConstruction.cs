// Stand-in for the game's interop type OrderCancelEmpireWideConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCancelEmpireWideConstruction : Order
	{
		public Cyrotor.StaticString EmpireWideConstructionName;
	}
}
