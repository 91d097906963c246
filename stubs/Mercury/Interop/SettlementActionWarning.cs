// Stand-in for the game's interop type SettlementActionWarning.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum SettlementActionWarning
	{
		None = 0,
	}
}
