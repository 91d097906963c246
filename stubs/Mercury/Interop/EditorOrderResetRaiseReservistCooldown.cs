// Stand-in for the game's interop type EditorOrderResetRaiseReservistCooldown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderResetRaiseReservistCooldown : EditorOrder
	{
	}
}
