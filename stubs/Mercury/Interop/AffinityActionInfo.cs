// Stand-in for the game's interop type AffinityActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AffinityActionInfo
	{
		public object FailureFlags;

		public bool IsValid;

	}
}
