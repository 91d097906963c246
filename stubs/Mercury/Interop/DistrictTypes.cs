// Stand-in for the game's interop type DistrictTypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DistrictTypes
	{
		AncientRuins = 0,
		Camp = 1,
		Central = 2,
		City = 3,
		Exploitation = 4,
		NationalProject = 5,
		Religion = 6,
		Rural = 7,
		Urban = 8,
		Wonder = 9,
	}
}
