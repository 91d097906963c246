// Stand-in for the game's interop type FirstNationalProjectFinishedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class FirstNationalProjectFinishedNotificationData
	{
		public object EmpireIndex;

		public object Family;

		public bool IsSpaceRaceVictoryActive;

		public object ProjectPosition;

	}
}
