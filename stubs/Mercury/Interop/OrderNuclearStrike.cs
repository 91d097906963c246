// Stand-in for the game's interop type OrderNuclearStrike.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderNuclearStrike : Order
	{
	}
}
