// Stand-in for the game's interop type OrderMoveTechnologyInQueue.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderMoveTechnologyInQueue : Order
	{
		public int FromTechnologyIndex;

		public int ToTechnologyIndex;
	}
}
