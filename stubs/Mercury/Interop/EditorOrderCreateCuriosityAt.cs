// Stand-in for the game's interop type EditorOrderCreateCuriosityAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateCuriosityAt : EditorOrder
	{
		public object CuriosityDefinitionName;

		public int TileIndex;

	}
}
