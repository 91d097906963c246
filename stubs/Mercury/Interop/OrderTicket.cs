// Stand-in for the game's interop type OrderTicket.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderTicket
	{
		public void UponCompletion(System.Action arg0)
		{
		}
	}
}
