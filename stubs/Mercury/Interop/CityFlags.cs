// Stand-in for the game's interop type CityFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum CityFlags
	{
		None = 0,
		AutomationOwnership_PolicyControlled = 1 << 0,
		Capital = 1 << 1,
		CityIsConquered = 1 << 2,
		FirstCity = 1 << 3,
		Occupied = 1 << 4,
		Plot = 1 << 5,
		Production = 1 << 6,
		Science = 1 << 7,
		UnderConstruction = 1 << 8,
	}
}
