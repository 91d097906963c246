// Stand-in for the game's interop type CityOwnerChangedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CityOwnerChangedNotificationData
	{
		public ulong CityGUID;

		public int NewEmpireIndex;

		public int TileIndex;
	}
}
