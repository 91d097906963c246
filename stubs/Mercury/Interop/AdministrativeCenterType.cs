// Stand-in for the game's interop type AdministrativeCenterType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum AdministrativeCenterType
	{
		None = 0,
		Level3 = 1,
		RoundHouse = 2,
		Sedentary = 3,
		TradeRoadNode = 4,
	}
}
