// Stand-in for the game's interop type OrderGoToAndUseSettlerAbility.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderGoToAndUseSettlerAbility : Order
	{
	}
}
