// Stand-in for the game's interop type EditorOrderForceWar.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderForceWar : EditorOrder
	{
		public int LeftEmpireIndex;

		public int RightEmpireIndex;
	}
}
