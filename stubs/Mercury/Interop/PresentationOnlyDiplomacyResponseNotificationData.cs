// Stand-in for the game's interop type PresentationOnlyDiplomacyResponseNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PresentationOnlyDiplomacyResponseNotificationData
	{
	}
}
