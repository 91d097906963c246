// Stand-in for the game's interop type GrievanceForgivenNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class GrievanceForgivenNotificationData
	{
		public object GrievanceType;

		public int OtherEmpireIndex;

		public object TileIndex;

	}
}
