// Stand-in for the game's interop type TargetQualification.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum TargetQualification
	{
		CanAttack = 0,
		CanCounterAttack = 1,
	}
}
