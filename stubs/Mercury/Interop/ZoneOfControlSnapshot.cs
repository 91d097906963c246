// Stand-in for the game's interop type ZoneOfControlSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ZoneOfControlSnapshot : Snapshot<ZoneOfControlSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ZoneOfControlTileInfo[] BattleMap;

			public Cyrotor.Mercury.Interop.ZoneOfControlTileInfo[] WorldMap;
		}
	}
}
