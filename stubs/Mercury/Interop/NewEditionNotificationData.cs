// Stand-in for the game's interop type NewEditionNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NewEditionNotificationData
	{
	}
}
