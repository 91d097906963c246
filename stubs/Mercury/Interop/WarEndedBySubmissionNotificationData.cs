// Stand-in for the game's interop type WarEndedBySubmissionNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct WarEndedBySubmissionNotificationData
	{
		public int LiegeIndex;

		public int VassalIndex;
	}
}
