// Stand-in for the game's interop type EnqueuePosition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum EnqueuePosition
	{
		End = 0,
		Front = 1,
		Now = 2,
		Start = 3,
	}
}
