// Stand-in for the game's interop type TradeRoadFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class TradeRoadFailureFlags
	{
		public const Cyrotor.Mercury.Interop.TradeFailureFlags SameResourceTypeAlreadyForward = Cyrotor.Mercury.Interop.TradeFailureFlags.SameResourceTypeAlreadyForward;
		public const Cyrotor.Mercury.Interop.TradeFailureFlags TargetResourceAlreadyAvailable = Cyrotor.Mercury.Interop.TradeFailureFlags.TargetResourceAlreadyAvailable;
	}
}
