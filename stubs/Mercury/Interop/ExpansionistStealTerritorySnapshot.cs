// Stand-in for the game's interop type ExpansionistStealTerritorySnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ExpansionistStealTerritorySnapshot : Snapshot<ExpansionistStealTerritorySnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ArmyStealTerritoryActionInfo> ArmyStealTerritoryActionsInfos;
		}
	}
}
