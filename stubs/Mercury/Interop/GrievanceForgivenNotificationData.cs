// Stand-in for the game's interop type GrievanceForgivenNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct GrievanceForgivenNotificationData
	{
		public System.Enum GrievanceType;

		public int OtherEmpireIndex;

		public int TileIndex;
	}
}
