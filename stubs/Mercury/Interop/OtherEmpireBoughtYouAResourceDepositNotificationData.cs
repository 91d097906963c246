// Stand-in for the game's interop type OtherEmpireBoughtYouAResourceDepositNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OtherEmpireBoughtYouAResourceDepositNotificationData
	{
		public object OtherEmpireIndex;

		public object ResourceType;

		public object TileIndex;

	}
}
