// Stand-in for the game's interop type PresentationFimsControllerSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PresentationFimsControllerSnapshot : Snapshot<PresentationFimsControllerSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public object ExploitationGainPerTerritory;

			public object PointOfInterestGainPerTerritory;

			public object RawGainForRiver;

			public Cyrotor.Mercury.Interop.FimsInfo[] RawGainPerDistrict;

			public object RawGainPerPointOfInterest;

			public Cyrotor.Mercury.Interop.FimsInfo[] RawGainPerTerrainType;

			public object TerrainGainPerTerritory;
		}
	}
}
