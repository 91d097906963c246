// Stand-in for the game's interop type EditorOrderDestroySquadron.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderDestroySquadron : EditorOrder
	{
		public int SquadronTileIndex;
	}
}
