// Stand-in for the game's interop type FirstNuclearStrikeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FirstNuclearStrikeNotificationData
	{
		public Cyrotor.Mercury.WorldPosition TargetPosition;
	}
}
