// Stand-in for the game's interop type DiplomaticGrievanceType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DiplomaticGrievanceType
	{
		None = 0,
	}
}
