// Stand-in for the game's interop type TenetChosenNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct TenetChosenNotificationData
	{
		public int LeaderIndex;

		public int ReligionName;

		public Cyrotor.StaticString TenetName;
	}
}
