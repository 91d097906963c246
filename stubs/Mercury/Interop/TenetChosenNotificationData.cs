// Stand-in for the game's interop type TenetChosenNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TenetChosenNotificationData
	{
		public object LeaderIndex;

		public object ReligionName;

		public object TenetName;

	}
}
