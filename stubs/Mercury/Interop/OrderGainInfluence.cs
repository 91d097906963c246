// Stand-in for the game's interop type OrderGainInfluence.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGainInfluence : Order
	{
		public int Gain;
	}
}
