// Stand-in for the game's interop type CompetitiveDeedWonByYouNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CompetitiveDeedWonByYouNotificationData
	{
		public int CompetitiveDeedIndex;

		public Cyrotor.Mercury.Data.Simulation.DeedTrigger.FocusType Focus;

		public Cyrotor.Mercury.Data.Simulation.DeedTrigger.FocusModeType FocusMode;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
