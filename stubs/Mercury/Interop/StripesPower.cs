// Stand-in for the game's interop type StripesPower.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum StripesPower
	{
	}
}
