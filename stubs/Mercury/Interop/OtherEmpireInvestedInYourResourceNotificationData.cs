// Stand-in for the game's interop type OtherEmpireInvestedInYourResourceNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OtherEmpireInvestedInYourResourceNotificationData
	{
		public object MoneyGained;

		public object OtherEmpireIndex;

		public object ResourceType;

		public object TileIndex;

	}
}
