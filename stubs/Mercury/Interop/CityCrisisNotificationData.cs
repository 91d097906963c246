// Stand-in for the game's interop type CityCrisisNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CityCrisisNotificationData
	{
		public object CityGUID;

		public object TileIndex;

	}
}
