// Stand-in for the game's interop type ReligionUISnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionUISnapshot : Snapshot<ReligionUISnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object ActivationFlags;

		public static object ReligionAffinityData;

	}
}
