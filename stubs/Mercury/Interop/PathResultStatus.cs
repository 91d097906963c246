// Stand-in for the game's interop type PathResultStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum PathResultStatus
	{
		None = 0,
		ExceededCost = 1,
		FortifiedDistrict = 2,
		NeedConfirmation = 3,
		NoCapacity = 4,
		NoFailureFlags = 5,
		NoPath = 6,
		OriginAndTargetInvalid = 7,
		Pending = 8,
		TargetInvalid = 9,
		Timeout = 10,
	}
}
