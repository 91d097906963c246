// Stand-in for the game's interop type AffinityActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AffinityActionInfo
	{
		public Cyrotor.Mercury.Interop.AffinityActionFailureFlags FailureFlags;

		public bool IsValid;
	}
}
