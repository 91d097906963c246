// Stand-in for the game's Order: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public abstract partial class Order
	{
		public Cyrotor.Mercury.Interop.OrderIdentifier OrderIdentifier;
	}
}
