// Stand-in for the game's interop type OrderCompleteEmpireWideConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderCompleteEmpireWideConstruction : Order
	{
		public Cyrotor.StaticString EmpireWideConstructionName;
	}
}
