// Stand-in for the game's interop type TerritoryGraphSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TerritoryGraphSnapshot : Snapshot<TerritoryGraphSnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object ActivationFlags;

	}
}
