// Stand-in for the game's interop type DemandCreatedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DemandCreatedNotificationData
	{
		public int CreatorEmpireIndex;
	}
}
