// Stand-in for the game's interop type OrderEnqueueTechnology.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderEnqueueTechnology : Order
	{
		public Cyrotor.Mercury.Interop.EnqueuePosition EnqueuePosition;

		public Cyrotor.StaticString TechnologyName;
	}
}
