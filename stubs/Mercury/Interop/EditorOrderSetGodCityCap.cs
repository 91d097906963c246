// Stand-in for the game's interop type EditorOrderSetGodCityCap.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetGodCityCap : EditorOrder
	{
		public int CityCap;

		public int EmpireIndex;
	}
}
