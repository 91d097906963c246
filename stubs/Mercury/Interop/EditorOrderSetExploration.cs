// Stand-in for the game's interop type EditorOrderSetExploration.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetExploration : EditorOrder
	{
		public int EmpireIndex;

		public bool Set;

		public int[] TileIndexes;
	}
}
