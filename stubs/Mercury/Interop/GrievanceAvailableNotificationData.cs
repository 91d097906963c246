// Stand-in for the game's interop type GrievanceAvailableNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct GrievanceAvailableNotificationData
	{
		public int GrievanceIndex;

		public int OtherEmpireIndex;

		public int TileIndex;
	}
}
