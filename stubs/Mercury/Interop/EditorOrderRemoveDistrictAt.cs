// Stand-in for the game's interop type EditorOrderRemoveDistrictAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderRemoveDistrictAt : EditorOrder
	{
		public int TileIndex;
	}
}
