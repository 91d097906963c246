// Stand-in for the game's interop type VisibilityInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct VisibilityInfo
	{
		public int[] DetectionMap;

		public int[] ExplorationMap;

		public int Frame;

		public int[] VisibilityMap;

		public int[] VisibleByPatrolMap;

		public int[] VisionPerRow;
	}
}
