// Stand-in for the game's interop type EditorOrderRemoveMinorEmpire.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveMinorEmpire : EditorOrder
	{
		public int MinorEmpireIndex;
	}
}
