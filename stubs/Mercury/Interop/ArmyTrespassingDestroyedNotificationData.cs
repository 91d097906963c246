// Stand-in for the game's interop type ArmyTrespassingDestroyedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArmyTrespassingDestroyedNotificationData
	{
		public int TileIndex;
	}
}
