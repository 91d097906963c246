// Stand-in for the game's interop type EditorOrderRemoveCollectibleAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveCollectibleAt : EditorOrder
	{
		public int TileIndex;
	}
}
