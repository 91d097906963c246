// Stand-in for the game's interop type NationalProjectOwnedFinishedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NationalProjectOwnedFinishedNotificationData
	{
		public object EmpireIndex;

		public object FameEarned;

		public object Family;

		public object ProjectLevel;

		public Cyrotor.Mercury.WorldPosition ProjectPosition;

	}
}
