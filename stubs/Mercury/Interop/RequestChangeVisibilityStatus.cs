// Stand-in for the game's interop type RequestChangeVisibilityStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestChangeVisibilityStatus : Request
	{
		public bool ApplyAndForget;

		public int ModificationCount;

		public Cyrotor.Mercury.Interop.ForceTileStatus[] TilesStatuses;
	}
}
