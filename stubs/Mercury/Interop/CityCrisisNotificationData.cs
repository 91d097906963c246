// Stand-in for the game's interop type CityCrisisNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CityCrisisNotificationData
	{
		public ulong CityGUID;

		public int TileIndex;
	}
}
