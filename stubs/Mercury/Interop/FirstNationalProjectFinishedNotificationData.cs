// Stand-in for the game's interop type FirstNationalProjectFinishedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FirstNationalProjectFinishedNotificationData
	{
		public int EmpireIndex;

		public Cyrotor.StaticString Family;

		public bool IsSpaceRaceVictoryActive;

		public Cyrotor.Mercury.WorldPosition ProjectPosition;
	}
}
