// Stand-in for the game's interop type CulturalOsmosisSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CulturalOsmosisSnapshot : Snapshot<CulturalOsmosisSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.CulturalOsmosisEventInfo> CulturalOsmosisEventInfo;

			public int IndexOfCulturalOsmosisEventInfo(ulong arg0)
		{
			return default(int);
		}
		}
	}
}
