// Stand-in for the game's interop type OrderForceUnlockResourceTechnology.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceUnlockResourceTechnology : Order
	{
		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
