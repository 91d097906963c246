// Stand-in for the game's interop type LandmarkDiscoveredNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class LandmarkDiscoveredNotificationData
	{
		public object FirstDiscovererEmpireIndex;

		public bool IsFirstToDiscover;

		public object LandmarkIndex;

		public object LocalizedName;

		public object TerrainTypeName;

		public object Type;

	}
}
