// Stand-in for the game's interop type OrderForceGainFame.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceGainFame : Order
	{
		public int Gain;
	}
}
