// Stand-in for the game's interop type TechnologyUnlockedMercenariesNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class TechnologyUnlockedMercenariesNotificationData
	{
	}
}
