// Stand-in for the game's interop type OrderStartEmpireWideConstruction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderStartEmpireWideConstruction : Order
	{
		public Cyrotor.StaticString EmpireWideConstructionName;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
