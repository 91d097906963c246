// Stand-in for the game's interop type OrderEmpireResign.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderEmpireResign : Order
	{
	}
}
