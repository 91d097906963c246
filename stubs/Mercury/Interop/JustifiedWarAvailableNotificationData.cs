// Stand-in for the game's interop type JustifiedWarAvailableNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class JustifiedWarAvailableNotificationData
	{
		public int OtherEmpireIndex;
	}
}
