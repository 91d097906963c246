// Stand-in for the game's interop type MoodMessageNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct MoodMessageNotificationData
	{
		public int OtherEmpireIndex;
	}
}
