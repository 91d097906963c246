// Stand-in for the game's interop type EditorOrderPathCuriosityAddPath.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderPathCuriosityAddPath : EditorOrder
	{
	}
}
