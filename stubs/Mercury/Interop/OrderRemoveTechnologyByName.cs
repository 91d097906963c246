// Stand-in for the game's interop type OrderRemoveTechnologyByName.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRemoveTechnologyByName : Order
	{
		public Cyrotor.StaticString TechnologyName;
	}
}
