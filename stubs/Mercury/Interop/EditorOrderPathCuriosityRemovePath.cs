// Stand-in for the game's interop type EditorOrderPathCuriosityRemovePath.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderPathCuriosityRemovePath : EditorOrder
	{
		public int PathIndex;
	}
}
