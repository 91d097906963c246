// Stand-in for the game's interop type RevolutionHappeningNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct RevolutionHappeningNotificationData
	{
		public Cyrotor.FixedPoint NumberOfCivicsRefunded;

		public Cyrotor.FixedPoint NumberOfCivicsReseted;
	}
}
