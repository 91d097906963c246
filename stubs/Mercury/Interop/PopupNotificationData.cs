// Stand-in for the game's interop type PopupNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PopupNotificationData
	{
	}
}
