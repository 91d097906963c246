// Stand-in for the game's interop type CanceledNuclearStrikeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CanceledNuclearStrikeNotificationData
	{
		public int EmpireIndex;

		public Cyrotor.Mercury.WorldPosition LaunchSitePosition;

		public int TargetTileIndex;
	}
}
