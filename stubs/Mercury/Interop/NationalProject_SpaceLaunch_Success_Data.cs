// Stand-in for the game's interop type NationalProject_SpaceLaunch_Success_Data.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NationalProject_SpaceLaunch_Success_Data
	{
		public bool NotFirstSuccess;

		public Cyrotor.Mercury.Interop.SpaceLauchProbabilityStates SpaceLaunchProbabilityState;

		public int TileIndex;
	}
}
