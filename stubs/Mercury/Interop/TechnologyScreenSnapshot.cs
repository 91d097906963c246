// Stand-in for the game's interop type TechnologyScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TechnologyScreenSnapshot : Snapshot<TechnologyScreenSnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object ActivationFlags;

	}
}
