// Stand-in for the game's interop type SettlementResourceInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SettlementResourceInfo
	{
		public Cyrotor.FixedPoint AccessLevel;
	}
}
