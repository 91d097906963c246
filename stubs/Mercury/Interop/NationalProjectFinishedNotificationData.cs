// Stand-in for the game's interop type NationalProjectFinishedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NationalProjectFinishedNotificationData
	{
		public int EmpireIndex;

		public Cyrotor.FixedPoint FameEarned;

		public Cyrotor.StaticString Family;

		public int ProjectLevel;

		public Cyrotor.Mercury.WorldPosition ProjectPosition;
	}
}
