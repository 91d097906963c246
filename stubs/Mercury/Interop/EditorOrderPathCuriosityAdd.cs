// Stand-in for the game's interop type EditorOrderPathCuriosityAdd.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderPathCuriosityAdd : EditorOrder
	{
		public Cyrotor.StaticString CuriosityDefinition;

		public int PathCuriosityIndex;

		public int TileIndex;
	}
}
