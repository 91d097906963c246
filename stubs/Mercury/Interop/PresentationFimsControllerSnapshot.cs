// Stand-in for the game's interop type PresentationFimsControllerSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PresentationFimsControllerSnapshot : Snapshot<PresentationFimsControllerSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.FimsInfo[] ExploitationGainPerTerritory;

			public Cyrotor.Mercury.Interop.FimsInfo[][] PointOfInterestGainPerTerritory;

			public Cyrotor.Mercury.Interop.FimsInfo RawGainForRiver;

			public Cyrotor.Mercury.Interop.FimsInfo[] RawGainPerDistrict;

			public Cyrotor.Mercury.Interop.FimsInfo[] RawGainPerPointOfInterest;

			public Cyrotor.Mercury.Interop.FimsInfo[] RawGainPerTerrainType;

			public Cyrotor.Mercury.Interop.FimsInfo[][] TerrainGainPerTerritory;
		}
	}
}
