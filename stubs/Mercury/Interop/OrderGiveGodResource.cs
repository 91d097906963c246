// Stand-in for the game's interop type OrderGiveGodResource.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGiveGodResource : Order
	{
		public bool GiveGodAccess;

		public uint QuantityOfAccess;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
