// Stand-in for the game's interop type RequestUniqueOfferNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestUniqueOfferNotificationData : Request
	{
	}
}
