// Stand-in for the game's interop type EditorOrderPathCuriosityRemove.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderPathCuriosityRemove : EditorOrder
	{
		public int TileIndex;
	}
}
