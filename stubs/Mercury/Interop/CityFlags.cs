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
		Occupied = 1 << 6,
		Plot = 1 << 7,
		Production = 1 << 8,
		Science = 1 << 9,
		UnderConstruction = 1 << 10,
		Economical = 1 << 11,
		FocusIndustry = 1 << 12,
		FocusScience = 1 << 13,
		NoMoreQueuableProject = 1 << 14,
		UnderAttack = 1 << 15,
		UrbanCenter = 1 << 16,
		Annexed = 1 << 17,
		IsUnderSiege = 1 << 18,
	}

	public static class CityFlagsExtensions
	{
		public static bool HasFlagFast(this CityFlags value, CityFlags flag)
		{
			return (value & flag) == flag;
		}
	}
}
