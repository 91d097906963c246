// Stand-in for the game's interop type AllianceBrokenNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct AllianceBrokenNotificationData
	{
		public int OtherEmpireIndex;
	}
}
