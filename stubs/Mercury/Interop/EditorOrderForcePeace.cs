// Stand-in for the game's interop type EditorOrderForcePeace.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderForcePeace : EditorOrder
	{
		public int LeftEmpireIndex;

		public int RightEmpireIndex;
	}
}
