// Stand-in for the game's interop type EditorOrderResetCultureAffinityCooldown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderResetCultureAffinityCooldown : EditorOrder
	{
	}
}
