// Stand-in for the game's interop type SocietyCursorSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SocietyCursorSnapshot : Snapshot<SocietyCursorSnapshot.Data>
	{
		public partial class Data
		{
			public static object PointOfInterestType;

		}
	}
}
