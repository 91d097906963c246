// Stand-in for the game's interop type EditorOrderForceAlliance.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderForceAlliance : EditorOrder
	{
		public int LeftEmpireIndex;

		public int RightEmpireIndex;
	}
}
