// Stand-in for the game's interop type EditorOrderClearTechnologyQueue.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderClearTechnologyQueue : EditorOrder
	{
		public int EmpireIndex;
	}
}
