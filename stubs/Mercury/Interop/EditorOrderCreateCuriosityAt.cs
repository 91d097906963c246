// Stand-in for the game's interop type EditorOrderCreateCuriosityAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateCuriosityAt : EditorOrder
	{
		public Cyrotor.StaticString CuriosityDefinitionName;

		public int TileIndex;
	}
}
