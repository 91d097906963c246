// Stand-in for the game's interop type LandmarkDiscoveredNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LandmarkDiscoveredNotificationData
	{
		public int FirstDiscovererEmpireIndex;

		public bool IsFirstToDiscover;

		public int LandmarkIndex;

		public bool LocalizedName;

		public Cyrotor.StaticString TerrainTypeName;

		public Cyrotor.Mercury.Data.World.LandmarkTypes Type;
	}
}
