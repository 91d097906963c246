// Stand-in for the game's interop type UnlockedFactionEvolutionNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class UnlockedFactionEvolutionNotificationData
	{
	}
}
