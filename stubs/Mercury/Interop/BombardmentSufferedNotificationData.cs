// Stand-in for the game's interop type BombardmentSufferedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentSufferedNotificationData
	{
		public bool IsStealthy;

		public int StackPoolAllocationIndex;

		public int StrikerEmpire;
	}
}
