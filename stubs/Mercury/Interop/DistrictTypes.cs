// Stand-in for the game's interop type DistrictTypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DistrictTypes
	{
		None = 0,
		AncientRuins = 1,
		Camp = 2,
		Central = 3,
		City = 4,
		CityCenter = 5,
		Exploitation = 6,
		NationalProject = 7,
		Religion = 8,
		Rural = 9,
		Standard = 10,
		Undefined = 11,
		Unknown = 12,
		Urban = 13,
		Wonder = 14,
	}
}
