// Stand-in for the game's interop type ReligionTerritoryBlobSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ReligionTerritoryBlobSnapshot : Snapshot<ReligionTerritoryBlobSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
		}
	}
}
