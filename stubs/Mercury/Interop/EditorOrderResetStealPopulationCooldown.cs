// Stand-in for the game's interop type EditorOrderResetStealPopulationCooldown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderResetStealPopulationCooldown : EditorOrder
	{
	}
}
