// Stand-in for the game's interop type OrderForceMinorLifeTime.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForceMinorLifeTime : Order
	{
		public byte MinorEmpireIndex;

		public int NewLifeTime;
	}
}
