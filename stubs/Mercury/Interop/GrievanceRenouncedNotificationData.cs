// Stand-in for the game's interop type GrievanceRenouncedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct GrievanceRenouncedNotificationData
	{
		public int GrievanceCount;

		public System.Enum GrievanceType;

		public int OtherEmpireIndex;
	}
}
