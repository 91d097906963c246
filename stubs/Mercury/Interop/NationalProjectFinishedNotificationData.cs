// Stand-in for the game's interop type NationalProjectFinishedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NationalProjectFinishedNotificationData
	{
		public object EmpireIndex;

		public object FameEarned;

		public object Family;

		public object ProjectLevel;

		public Cyrotor.Mercury.WorldPosition ProjectPosition;

	}
}
