// Stand-in for the game's interop type NotificationDataWrapperNewSettlementCreated.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NotificationDataWrapperNewSettlementCreated
	{
	}
}
