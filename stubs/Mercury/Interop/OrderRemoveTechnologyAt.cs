// Stand-in for the game's interop type OrderRemoveTechnologyAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderRemoveTechnologyAt : Order
	{
		public int TechnologyIndexInQueue;
	}
}
